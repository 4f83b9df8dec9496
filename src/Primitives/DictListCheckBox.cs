/*
 * The check box in each item of DictionaryListBox's list. When it loads it finds its owner, takes
 * its key (BindKey) from the item's value at the owner's SelectedValuePath, its caption from the
 * value at DisplayMemberPath and IsLocked from the value at IsItemLockedPath, starts checked when
 * the key is among the owner's caret-separated SelectedValue, and is enabled only while neither it
 * nor the owner is locked. Every later check change asks the owner to rebuild SelectedValue; the
 * owner ignores that while its IsAllowRefreshValue is false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls.Primitives
{
    public class DictListCheckBox : CheckBox
    {
        private DictionaryListBox _owner;

        /// <summary>
        /// True while Loaded sets the starting state, so that setting does not rebuild the owner's
        /// value from boxes that have not loaded yet.
        /// </summary>
        private bool _isLoading;

        private bool _isForceEnabled = true;

        public DictListCheckBox()
        {
            Loaded += DictListCheckBox_Loaded;
        }

        public string BindKey { get; private set; }

        public bool IsLocked { get; private set; }

        /// <summary>
        /// Keeps the box disabled while false, whatever IsEnabled is set to; while true the box is
        /// enabled as usual.
        /// </summary>
        public void SetIsForceEnabled(bool isEnabled)
        {
            _isForceEnabled = isEnabled;
            CoerceValue(IsEnabledProperty);
        }

        protected override bool IsEnabledCore
        {
            get { return base.IsEnabledCore && _isForceEnabled; }
        }

        private void DictListCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _owner = ViewHelper.TryFindParentWPF<DictionaryListBox>(this);
            if (_owner == null)
                return;

            BindKey = Convert.ToString(ViewHelper.GetPropertyValueByPath(DataContext, _owner.SelectedValuePath));
            Content = ViewHelper.GetPropertyValueByPath(DataContext, _owner.DisplayMemberPath);
            IsLocked = !string.IsNullOrEmpty(_owner.IsItemLockedPath) &&
                       ViewHelper.GetPropertyValueByPath(DataContext, _owner.IsItemLockedPath) as bool? == true;
            SetIsForceEnabled(!IsLocked && !_owner.IsLocked);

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
