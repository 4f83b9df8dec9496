/*
 * Shows a list whose items contain DictListCheckBox controls, and keeps two '^'-separated strings
 * of their BindKey values in step with the check states. SelectedValue holds every checked box,
 * and SelectedValueWithoutLocked holds only the checked boxes that are not locked. Setting either
 * string checks the matching boxes, and RefreshSelectedValue rebuilds both strings from the boxes.
 * Space, double-click and F2/F3/F4 toggle, check or clear boxes unless the control is locked, and
 * locked boxes are skipped. IsAllowRefreshValue is shared state that silences RefreshSelectedValue
 * while many boxes change at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuadeRia.Common.Helpers;
using QuadeRia.Controls.Primitives;

namespace QuadeRia.Controls
{
    public partial class DictionaryListBox
    {
        #region Properties

        /// <summary>
        /// While false, RefreshSelectedValue returns without writing either string. The bulk key
        /// commands and OnSelectedValueChanged hold it false while they change many boxes.
        /// </summary>
        public bool IsAllowRefreshValue { get; set; }

        #region Dependency IsLocked
        
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so a binding pushes the locked state back to its source. Each change
        /// re-evaluates which boxes are enabled.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.RegisterAttached("IsLocked", typeof (bool), typeof (DictionaryListBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnIsLockedChanged));
        
        #endregion
        
        #region Dependency IsItemLockedPath
        
        public string IsItemLockedPath
        {
            get { return (string)GetValue(IsItemLockedPathProperty); }
            set { SetValue(IsItemLockedPathProperty, value); }
        }

        public static readonly DependencyProperty IsItemLockedPathProperty = DependencyProperty.RegisterAttached("IsItemLockedPath", typeof (string), typeof (DictionaryListBox), new PropertyMetadata(null, OnIsItemLockedPathChanged));

        #endregion

        #region Dependency ItemsSource

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached("ItemsSource", typeof(object), typeof(DictionaryListBox), new PropertyMetadata(null, OnItemsSourceChanged));

        #endregion

        #region Dependency DisplayMemberPath

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.RegisterAttached("DisplayMemberPath", typeof(string), typeof(DictionaryListBox), new PropertyMetadata(null, OnDisplayMemberPathChanged));
        
        #endregion

        #region Dependency SelectedValuePath

        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }
        
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.RegisterAttached("SelectedValuePath", typeof(string), typeof(DictionaryListBox), new PropertyMetadata(null, OnSelectedValuePathChanged));
        
        #endregion

        #region Dependency SelectedValue
        
        public string SelectedValue
        {
            get { return (string)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value);}
        }
        
        /// <summary>
        /// Stored as BindKey values joined by '^', for example "A^C". It is two-way by default, so
        /// a bound source receives each rebuilt value.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.RegisterAttached("SelectedValue", typeof(string), typeof(DictionaryListBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnSelectedValueChanged));

        public string SelectedValueWithoutLocked
        {
            get { return (string)GetValue(SelectedValueWithoutLockedProperty); }
            set { SetValue(SelectedValueWithoutLockedProperty, value); }
        }

        /// <summary>
        /// Shares OnSelectedValueChanged with SelectedValue, and the callback tells the two apart
        /// by e.Property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueWithoutLockedProperty = DependencyProperty.RegisterAttached("SelectedValueWithoutLocked", typeof(string), typeof(DictionaryListBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnSelectedValueChanged));

        #endregion

        #endregion

        #region Constructor

        static DictionaryListBox()
        {
            // Passing true runs the handler even for key presses already marked handled, so Space
            // is seen even when an inner element has handled it.
            EventManager.RegisterClassHandler(typeof (DictionaryListBox), UIElement.KeyDownEvent, new KeyEventHandler(OnListItemKeyDown), true);
            // Registered on the ListBoxItem class, so it runs for double-clicks on every
            // ListBoxItem. OnMouseDoubleClick then looks up the owning DictionaryListBox.
            EventManager.RegisterClassHandler(typeof(ListBoxItem), ListBoxItem.MouseDoubleClickEvent, new MouseButtonEventHandler(OnMouseDoubleClick), true);
        }

        public DictionaryListBox()
        {
            InitializeComponent();

            this.IsAllowRefreshValue = true;
        }
        #endregion

        #region Method
        
        public void RefreshSelectedValue()
        {
            if (!this.IsAllowRefreshValue) return;

            // Each checked key is prefixed with '^', and the leading separator is stripped
            // afterwards. With A checked and unlocked and B checked and locked, val goes from
            // "^A^B" to "A^B" and valWithoutLocked from "^A" to "A". With nothing checked, both
            // strings stay empty.
            var val = "";
            var valWithoutLocked = "";
            foreach (var checkBox in ListBox.EnumWPFChildObject<DictListCheckBox>(false, true))
            {
                if (checkBox.IsChecked == true)
                {
                    val += "^" + checkBox.BindKey;
                    if (!checkBox.IsLocked) valWithoutLocked += "^" + checkBox.BindKey;
                }
            }
            if (!string.IsNullOrEmpty(val)) val = val.Substring(1);
            if (!string.IsNullOrEmpty(valWithoutLocked)) valWithoutLocked = valWithoutLocked.Substring(1);
            
            // Writing these strings runs OnSelectedValueChanged, which re-applies the same keys to
            // the boxes.
            this.SelectedValue = val;
            this.SelectedValueWithoutLocked = valWithoutLocked;
        }

        #endregion

        #region Event Handler

        private static void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item == null) return;

            // An item outside any DictionaryListBox gets a null owner, and its boxes are still
            // toggled below.
            DictionaryListBox owner = item.TryFindParentWPF<DictionaryListBox>();
            
            // Do Nothing When Base Locked
            if (owner != null && owner.IsLocked) return;

            foreach (DictListCheckBox checkBox in item.EnumWPFChildObject<DictListCheckBox>(false, true))
            {
                // Do Nothing When Item Locked
                if (checkBox.IsLocked) continue;
                
                // A null (indeterminate) state stays null, while true and false swap.
                checkBox.IsChecked = checkBox.IsChecked == null ? null : !checkBox.IsChecked;
            }
        }

        /// <summary>
        /// KeyDown On ListBoxItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnListItemKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var owner = sender as DictionaryListBox;
            if (owner == null) return;

            if (e.Key == Key.Space)
            {
                // Do Nothing When Base Locked
                if (owner.IsLocked) return;

                // Only the boxes inside the container of the currently selected item are toggled.
                foreach (DictListCheckBox checkBox in owner.ListBox.ItemContainerGenerator.ContainerFromItem(owner.ListBox.SelectedItem).EnumWPFChildObject<DictListCheckBox>(false, true))
                {
                    // Do Nothing When Item Locked
                    if (checkBox.IsLocked) continue;

                    checkBox.IsChecked = checkBox.IsChecked == null ? null : !checkBox.IsChecked;
                }
            }
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Enter moves keyboard focus to the next element instead of changing a box. It is
            // handled before the lock check, so it also works on a locked control.
            if (e.Key == Key.Return)
            {
                var elWithFocus = Keyboard.FocusedElement as UIElement;
                if (elWithFocus == null) return;
                elWithFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                return;
            }

            if (!IsLocked)
            {
                switch (e.Key)
                {
                    case Key.F2:
                        // Refresh is held off during the loop and run once at the end, so both
                        // strings are rebuilt from the final states. F2 inverts each unlocked box.
                        IsAllowRefreshValue = false;
                        foreach (DictListCheckBox checkBox in ListBox.EnumWPFChildObject<DictListCheckBox>(false, true))
                        {
                            // Do Nothing When Item Locked
                            if (checkBox.IsLocked) continue;

                            checkBox.IsChecked = checkBox.IsChecked == null ? null : !checkBox.IsChecked;
                        }
                        IsAllowRefreshValue = true;
                        RefreshSelectedValue();
                        break;

                    case Key.F3:
                        IsAllowRefreshValue = false;
                        foreach (DictListCheckBox checkBox in ListBox.EnumWPFChildObject<DictListCheckBox>(false, true))
                        {
                            // Do Nothing When Item Locked
                            if (checkBox.IsLocked) continue;

                            // F3 checks every unlocked box, and F4 below clears them. Locked boxes
                            // keep their state in both cases.
                            checkBox.IsChecked = true;
                        }
                        IsAllowRefreshValue = true;
                        RefreshSelectedValue();
                        break;
                    
                    case Key.F4:
                        IsAllowRefreshValue = false;
                        foreach (DictListCheckBox checkBox in ListBox.EnumWPFChildObject<DictListCheckBox>(false, true))
                        {
                            // Do Nothing When Item Locked
                            if (checkBox.IsLocked) continue;

                            checkBox.IsChecked = false;
                        }
                        IsAllowRefreshValue = true;
                        RefreshSelectedValue();
                        break;
                }
            }
        }
        
        #region Property OnChanged
        
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as DictionaryListBox;
            if (owner == null) return;

            // A value that is not an IEnumerable sets the inner ListBox's source to null.
            owner.ListBox.ItemsSource = e.NewValue as IEnumerable;
        }
        
        private static void OnDisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        
        private static void OnSelectedValuePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        
        private static void OnIsItemLockedPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnIsLockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as DictionaryListBox;
            if (owner == null) return;

            foreach (DictListCheckBox chkBox in owner.ListBox.EnumWPFChildObject<DictListCheckBox>(false, true))
            {
                // A box stays enabled only if neither it nor the control is locked. For an
                // unlocked box, IsLocked turning true makes both values false.
                chkBox.IsEnabled = !chkBox.IsLocked && !(bool) e.NewValue;
                chkBox.SetIsForceEnabled(!chkBox.IsLocked && !(bool) e.NewValue);
            }
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as DictionaryListBox;
            if (owner == null) return;

            var vals = e.NewValue as string;
            // A null or empty value becomes "", which splits into a single empty key, so every box
            // with a non-empty BindKey ends unchecked.
            if (string.IsNullOrEmpty(vals)) vals = "";
            // For "A^C" with boxes A, B and C, A and C end checked and B unchecked.
            var arrVal = vals.Split('^');
            owner.IsAllowRefreshValue = false;
            // The value without locked items leaves the locked boxes as they are.
            foreach (DictListCheckBox checkBox in owner.ListBox.EnumWPFChildObject<DictListCheckBox>(false, true))
                if (e.Property == SelectedValueProperty || !checkBox.IsLocked)
                    checkBox.IsChecked = arrVal.Contains(checkBox.BindKey);
            // Refresh is re-enabled without calling RefreshSelectedValue, so the other string is
            // not rebuilt here.
            owner.IsAllowRefreshValue = true;
        }
        
        #endregion
        
        #endregion
    }
}
