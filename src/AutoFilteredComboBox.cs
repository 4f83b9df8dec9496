using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls
{
    /// <summary>
    /// Automatic filtering of entries for the editable combobox.
    /// </summary>
    public class AutoFilteredComboBox : ComboBox
    {
        /// <summary>
        /// Tell us if the events raised form this class must be ignored.
        /// </summary>
        private int silenceEvents = 0;

        public static readonly DependencyProperty DefaultSelectedIndexProperty = DependencyProperty.Register("DefaultSelectedIndex", typeof(int), typeof(AutoFilteredComboBox), new PropertyMetadata(0));
        /// <summary>
        /// Identifies the DropDownOnFocus dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownOnFocusProperty =
            DependencyProperty.Register("DropDownOnFocus", typeof(bool), typeof(AutoFilteredComboBox), new UIPropertyMetadata(true ));
        /// <summary>
        /// AutoFilteredComboBox constructor.
        /// </summary>
        public AutoFilteredComboBox()
        {
        }

        #region Public Properties
        public int DefaultSelectedIndex
        {
            get { return (int)GetValue(DefaultSelectedIndexProperty); }
            set { SetValue(DefaultSelectedIndexProperty, value); }
        }
        /// <summary>
        /// Gets or sets the way the combo box behaves when it receives focus.
        /// </summary>
        [Category("AutoFiltered ComboBox"),
        Description("The way the combo box behaves when it receives focus."),
        DefaultValue(true)]
        public bool DropDownOnFocus
        {
            [DebuggerStepThrough]
            get { return (bool)GetValue(DropDownOnFocusProperty); }
            [DebuggerStepThrough]
            set { SetValue(DropDownOnFocusProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method is invoked when the application has loaded the template and created the components for the control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (IsEditable)
            {
                EditableTextBox.SelectionChanged += EditableTextBox_SelectionChanged;
            }
        }

        /// <summary>
        /// Returns the text box of the editable combo box.
        /// </summary>
        protected TextBox EditableTextBox
        {
            get { return GetTemplateChild("PART_EditableTextBox") as TextBox; }
        }

        /// <summary>
        /// Called when the selection in the editable textbox has changed. 
        /// </summary>
        /// <param name="sender">Sender of the event, usually this control.</param>
        /// <param name="e">RoutedEdventArgs for this event.</param>
        private void EditableTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (silenceEvents == 0)
            {
                RefreshFilter();
            }
        }

        /// <summary>
        /// This method is invoked when the GotFocus event object has been received.
        /// </summary>
        /// <param name="e">Event object which has been received.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (ItemsSource != null && DropDownOnFocus)
            {
                IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        private void RefreshFilter()
        {
            if (ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                view.Refresh();

                if (DropDownOnFocus)
                {
                    IsDropDownOpen = true;
                }
            }
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        /// <param name="value">Object to test if it passes the filter.</param>
        /// <returns>Returns true if the object passes the filter, else false.</returns>
        private bool FilterPredicate(object value)
        {
            // 空字符串
            if (Text.Length == 0 || !IsEditable)
                return true;
            // 值为空
            if (value == null)
                return false;

            if (string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                var owner = this.TryFindParentWPF<ComboBox>();
                if (owner != null)
                {
                    this.DisplayMemberPath = owner.DisplayMemberPath;
                }
            }
            var property = string.IsNullOrEmpty(this.DisplayMemberPath) ? null : value.GetType().GetProperty(this.DisplayMemberPath);
            var text = property != null ? property.GetValue(value, null) as string : value.ToString();
            if (text == null)
                return false;
            return text.IndexOf(Text, 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// 当 ItemsSource 属性发生更改时发生。
        /// </summary>
        /// <param name="oldValue">重写旧值。</param>
        /// <param name="newValue">重写新值。</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(oldValue);
                view.Filter -= FilterPredicate;
            }
            if (newValue != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(newValue);
                view.Filter += FilterPredicate;
            }
            base.OnItemsSourceChanged(oldValue, newValue);
        }
        #endregion
    }
}
