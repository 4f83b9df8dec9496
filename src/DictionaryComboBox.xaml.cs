/*
 * Wraps a WPF ComboBox whose items each hold a DictComboboxCheckBox, and keeps the checked keys as
 * one caret-separated string in SelectedValue: keys A and C checked give "A^C". The inner
 * ComboBox's Text is bound one way to SelectedValue and is forced back to it whenever it drifts
 * while loaded, so typing never changes the value. RefreshSelectedValue rebuilds the string from the check
 * boxes. F2, F3 and F4 invert, check or clear every box with refreshing suspended, then rebuild
 * the string once. When ItemsSource changes, keys missing from the new items are dropped from
 * SelectedValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuadeRia.Common.Helpers;
using QuadeRia.Controls.Primitives;

namespace QuadeRia.Controls
{
    public partial class DictionaryComboBox
    {
        /// <summary>
        /// Registered as attached but used through the instance wrapper below; a change re-filters
        /// SelectedValue against the new items.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ItemsSourceProperty =
            System.Windows.DependencyProperty.RegisterAttached("ItemsSource",
                typeof (object),
                typeof (DictionaryComboBox),
                new System.Windows.PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly System.Windows.DependencyProperty DisplayMemberPathProperty =
            System.Windows.DependencyProperty.RegisterAttached("DisplayMemberPath",
                typeof (string),
                typeof (DictionaryComboBox),
                new System.Windows.PropertyMetadata(null));

        public static readonly System.Windows.DependencyProperty SelectedValuePathProperty =
            System.Windows.DependencyProperty.RegisterAttached("SelectedValuePath",
                typeof (string),
                typeof (DictionaryComboBox),
                new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// Two-way by default, so a plain binding in XAML writes the rebuilt key string back to its
        /// source.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedValueProperty =
            System.Windows.DependencyProperty.RegisterAttached("SelectedValue",
                typeof (string),
                typeof (DictionaryComboBox),
                new System.Windows.FrameworkPropertyMetadata(null,
                    System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                    System.Windows.FrameworkPropertyMetadataOptions.Journal, OnSelectedValueChanged));

        public DictionaryComboBox()
        {
            InitializeComponent();
            // Refreshing starts allowed; the key handlers switch it off so any
            // RefreshSelectedValue call made while they change many boxes returns at once.
            IsAllowRefreshValue = true;
            IsRefreshingValue = false;
            var textBinding = new System.Windows.Data.Binding { Path = new System.Windows.PropertyPath("SelectedValue") };
            textBinding.Source = this;
            textBinding.Mode = System.Windows.Data.BindingMode.OneWay;
            // One-way: the box shows SelectedValue but never writes into it.
            ComboBox.SetBinding(System.Windows.Controls.ComboBox.TextProperty, textBinding);
            // Typing or picking an item sets Text locally, which removes the one-way binding; this
            // listener puts SelectedValue back as the text and binds again. The descriptor holds its
            // listeners strongly, so the listener is attached only while the control is loaded.
            var textDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(
                typeof (System.Windows.Controls.ComboBox))["Text"];
            EventHandler textChanged = (sender, e) =>
                {
                    if (ComboBox.Text != SelectedValue)
                    {
                        ComboBox.Text = SelectedValue;
                        ComboBox.SetBinding(System.Windows.Controls.ComboBox.TextProperty, textBinding);
                    }
                };
            Loaded += (sender, e) => textDescriptor.AddValueChanged(ComboBox, textChanged);
            Unloaded += (sender, e) => textDescriptor.RemoveValueChanged(ComboBox, textChanged);
        }

        /// <summary>
        /// True only while RefreshSelectedValue writes SelectedValue, so OnSelectedValueChanged can
        /// tell its own writes from outside ones.
        /// </summary>
        public bool IsRefreshingValue { get; set; }

        public bool IsAllowRefreshValue { get; set; }

        /// <summary>
        /// Walks each item container and reads only the first DictComboboxCheckBox inside it,
        /// appending its BindKey when the box is checked true; unchecked and indeterminate boxes
        /// are skipped. Example: keys A, B, C with A and C checked build "^A^C", and cutting the
        /// leading caret gives "A^C". With nothing checked the result is the empty string, not
        /// null. SelectedValue is written only when it differs.
        /// </summary>
        public void RefreshSelectedValue()
        {
            if (!IsAllowRefreshValue)
                return;
            var newVal = "";
            for (var i = 0; i < ComboBox.Items.Count; i++)
            {
                var item = ComboBox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ComboBoxItem;
                foreach (
                    var dcb in
                        ViewHelper.EnumWPFChildObject<DictComboboxCheckBox>(item, false, true))
                {
                    if (dcb.IsChecked.GetValueOrDefault() && dcb.IsChecked != null)
                    {
                        newVal += "^" + dcb.BindKey;
                    }
                    // Only the first check box found in an item is read, checked or not.
                    break;
                }
            }
            if (!string.IsNullOrEmpty(newVal))
                newVal = newVal.Substring(1);
            if (SelectedValue != newVal)
            {
                // Flagged so the change callback ignores this write.
                IsRefreshingValue = true;
                SelectedValue = newVal;
                IsRefreshingValue = false;
            }
        }
        /// <summary>
        /// Handled in the preview phase, before the inner ComboBox sees the key: F4 clears every
        /// box and is marked handled so the event stops here.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == System.Windows.Input.Key.F4)
            {
                IsAllowRefreshValue = false;
                for (var i = 0; i < ComboBox.Items.Count; i++)
                {
                    var item = ComboBox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ComboBoxItem;
                    foreach (
                        var dcb in
                            ViewHelper.EnumWPFChildObject<DictComboboxCheckBox>(item, false, true))
                    {
                        dcb.IsChecked = false;
                    }
                }
                IsAllowRefreshValue = true;
                RefreshSelectedValue();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Enter moves keyboard focus to the next element. F2 inverts each box and leaves
        /// indeterminate ones indeterminate; F3 checks every box. Both rebuild SelectedValue once
        /// afterwards and leave the key unhandled.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == System.Windows.Input.Key.Return)
            {
                var ele = System.Windows.Input.Keyboard.FocusedElement as System.Windows.UIElement;
                if (ele != null)
                {
                    ele.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }
            }
            else if (e.Key == System.Windows.Input.Key.F2)
            {
                IsAllowRefreshValue = false;
                for (var i = 0; i < ComboBox.Items.Count; i++)
                {
                    var item = ComboBox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ComboBoxItem;
                    foreach (var dcb in ViewHelper.EnumWPFChildObject<DictComboboxCheckBox>(item, false, true))
                    {
                        dcb.IsChecked = dcb.IsChecked.HasValue ? !dcb.IsChecked : null;
                    }
                }
                IsAllowRefreshValue = true;
                RefreshSelectedValue();
            }
            else if (e.Key == System.Windows.Input.Key.F3)
            {
                IsAllowRefreshValue = false;
                for (var i = 0; i < ComboBox.Items.Count; i++)
                {
                    var item = ComboBox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ComboBoxItem;
                    foreach (
                        var dcb in
                            ViewHelper.EnumWPFChildObject<DictComboboxCheckBox>(item, false, true))
                    {
                        dcb.IsChecked = true;
                    }
                }
                IsAllowRefreshValue = true;
                RefreshSelectedValue();
            }
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string) GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public string SelectedValuePath
        {
            get { return (string) GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        public string SelectedValue
        {
            get { return (string) GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        private static void OnSelectedValueChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var dcb = d as DictionaryComboBox;
            if (dcb == null)
                return;
            // Writes made by RefreshSelectedValue end here.
            if (dcb.IsRefreshingValue)
                return;
            var str = e.NewValue as string;
            if (string.IsNullOrEmpty(str))
                str = "";
            var keys = str.Split('^');
            dcb.IsAllowRefreshValue = false;
            for (var i = 0; i < dcb.ComboBox.Items.Count; i++)
            {
                var item = dcb.ComboBox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ComboBoxItem;
                foreach (var box in ViewHelper.EnumWPFChildObject<DictComboboxCheckBox>(item, false, true))
                    box.IsChecked = keys.Contains(box.BindKey);
            }
            dcb.IsAllowRefreshValue = true;
        }
        /// <summary>
        /// Acts only when items exist, SelectedValuePath is set, SelectedValue is non-empty and the
        /// control is loaded, visible and enabled. Each item's SelectedValuePath value is read as a
        /// string, and keys not among those values are removed. Example: "A^B^X" with items A and B
        /// becomes "A^B"; if no key survives, the result is the empty string.
        /// </summary>
        private static void OnItemsSourceChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var dcb = d as DictionaryComboBox;
            if (dcb == null || dcb.ItemsSource == null || string.IsNullOrEmpty(dcb.SelectedValuePath))
                return;
            if (!string.IsNullOrEmpty(dcb.SelectedValue))
            {
                if (dcb.IsLoaded && dcb.IsVisible && dcb.IsEnabled)
                {
                    var validValues = new List<string>();
                    foreach (var item in dcb.ItemsSource as IEnumerable)
                    {
                        // A value that is not a string becomes null and so never matches a key.
                        var val = ViewHelper.GetPropertyValueByPath(item, dcb.SelectedValuePath) as string;
                        validValues.Add(val);
                    }
                    // This write is not flagged, so OnSelectedValueChanged treats it as an outside
                    // change.
                    dcb.SelectedValue = string.Join("^", dcb.SelectedValue.Split('^').Where(x => validValues.Contains(x)).ToArray());
                }
            }
        }
    }
}
