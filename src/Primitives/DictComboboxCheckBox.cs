/*
 * The check box in each item of DictionaryComboBox's list. When it loads it finds its owner, takes
 * its key (BindKey) from the item's value at the owner's SelectedValuePath and its caption from the
 * value at DisplayMemberPath, and starts checked when the key is among the owner's caret-separated
 * SelectedValue. Every later check change asks the owner to rebuild SelectedValue; the owner
 * ignores that while its IsAllowRefreshValue is false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls.Primitives
{
    public class DictComboboxCheckBox : CheckBox
    {
        private DictionaryComboBox _owner;

        /// <summary>
        /// True while Loaded sets the starting state, so that setting does not rebuild the owner's
        /// value from boxes that have not loaded yet.
        /// </summary>
        private bool _isLoading;

        public DictComboboxCheckBox()
        {
            Loaded += DictComboboxCheckBox_Loaded;
        }

        public string BindKey { get; private set; }

        private void DictComboboxCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The items sit in the ComboBox's popup, outside the owner's visual tree, so the owner
            // is found from the ComboBox that holds the item container.
            var container = ViewHelper.TryFindParentWPF<ComboBoxItem>(this);
            var comboBox = container == null ? null : ItemsControl.ItemsControlFromItemContainer(container);
            _owner = comboBox == null ? null : ViewHelper.TryFindParentWPF<DictionaryComboBox>(comboBox);
            if (_owner == null)
                return;

            BindKey = Convert.ToString(ViewHelper.GetPropertyValueByPath(DataContext, _owner.SelectedValuePath));
            Content = ViewHelper.GetPropertyValueByPath(DataContext, _owner.DisplayMemberPath);

            _isLoading = true;
            IsChecked = !string.IsNullOrEmpty(_owner.SelectedValue) && _owner.SelectedValue.Split('^').Contains(BindKey);
            _isLoading = false;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            RefreshOwner();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            RefreshOwner();
        }

        private void RefreshOwner()
        {
            if (_owner != null && !_isLoading)
                _owner.RefreshSelectedValue();
        }
    }
}
