/*
 * Lets the arrow keys move the checked state across a set of ToggleButtons. A button joins by
 * having the attached Index set on it; the change handler registers it with its group either at
 * once or on Loaded, and Unloaded removes it again. The group keeps a map from button to index and
 * rebuilds from it a list sorted by index. Arrow keys walk that list from the checked button, skip
 * hidden buttons and wrap at the ends only if IsLoop is set. When the group itself gets focus, it
 * passes focus to the checked button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls
{
    public class RadioButtonGroup : ContentControl
    {

        /// <summary>
        /// The default of int.MinValue means the button is not registered. Any assignment triggers
        /// registration, and the value orders the button among the others, lowest first.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
             DependencyProperty.RegisterAttached("Index",
             typeof(int),
             typeof(RadioButtonGroup),
             new FrameworkPropertyMetadata(int.MinValue, OnIndexPropertyChanged));

        /// <summary>
        /// Remembers which group a button was added to, so the Unloaded handler can
        /// remove it from that same group.
        /// </summary>
        public static readonly DependencyProperty ParentRadioButtonGroupProperty =
            DependencyProperty.Register("ParentRadioButtonGroup",
                                 typeof(RadioButtonGroup),
                                 typeof(ToggleButton),
                                 new FrameworkPropertyMetadata(null));

        public static int GetIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(IndexProperty);
        }

        public static void SetIndex(DependencyObject obj, int value)
        {
            obj.SetValue(IndexProperty, value);
        }

        private static void OnIndexPropertyChanged(DependencyObject depObj,
                DependencyPropertyChangedEventArgs e)
        {

            if (depObj is ToggleButton)
            {
                // If TryFindParentWPF already finds a group, the button is added now; otherwise
                // registration waits for the button's Loaded event.
                // Each handler is removed before it is added, so setting Index again adds none twice.
                RadioButtonGroup rbg = depObj.TryFindParentWPF<RadioButtonGroup>();
                if (rbg != null)
                {
                    rbg.NavigationControlListAdd(depObj as ToggleButton, (int)e.NewValue);
                    depObj.SetValue(ParentRadioButtonGroupProperty, rbg);
                }
                else
                {
                    (depObj as ToggleButton).Loaded -= new RoutedEventHandler(ControlNavigationBehaviour_Loaded);
                    (depObj as ToggleButton).Loaded += new RoutedEventHandler(ControlNavigationBehaviour_Loaded);
                }
                (depObj as ToggleButton).Unloaded -= new RoutedEventHandler(ControlNavigationBehaviour_Unloaded);
                (depObj as ToggleButton).Unloaded += new RoutedEventHandler(ControlNavigationBehaviour_Unloaded);
            }
        }

        /// <summary>
        /// Removes the button from its group and subscribes Loaded again, so a button that is
        /// reloaded registers with whatever group it then sits in.
        /// </summary>
        private static void ControlNavigationBehaviour_Unloaded(object sender, RoutedEventArgs e)
        {
            RadioButtonGroup rbg = (sender as DependencyObject).GetValue(RadioButtonGroup.ParentRadioButtonGroupProperty) as RadioButtonGroup;
            if (rbg != null)
                rbg.NavigationControlListRemove(sender as ToggleButton);
            (sender as ToggleButton).Unloaded -= ControlNavigationBehaviour_Unloaded;
            (sender as ToggleButton).Loaded += ControlNavigationBehaviour_Loaded;
        }

        /// <summary>
        /// Runs once per load because it unsubscribes itself; the Unloaded handler subscribes it
        /// again, and it subscribes the Unloaded handler again in turn.
        /// </summary>
        private static void ControlNavigationBehaviour_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButtonGroup rbg = (sender as DependencyObject).TryFindParentWPF<RadioButtonGroup>();
            if (rbg != null)
            {
                rbg.NavigationControlListAdd(sender as ToggleButton, GetIndex(sender as ToggleButton));
                (sender as ToggleButton).SetValue(ParentRadioButtonGroupProperty, rbg);
            }

            (sender as ToggleButton).Loaded -= ControlNavigationBehaviour_Loaded;
            (sender as ToggleButton).Unloaded -= ControlNavigationBehaviour_Unloaded;
            (sender as ToggleButton).Unloaded += ControlNavigationBehaviour_Unloaded;
        }

        public System.Windows.Controls.Orientation Orientation { get; set; }
        /// <summary>
        /// When false, the arrow keys stop at the first and last buttons; when true, they wrap
        /// around.
        /// </summary>
        public bool IsLoop { get; set; }

        /// <summary>
        /// Position in ControlList that MoveNext and MovePrevious step from. OnKeyDown first resets it
        /// to the checked button, or to -1 when no button is both checked and visible.
        /// </summary>
        private int FocusNavigationIndex;

        private readonly Dictionary<System.Windows.Controls.Primitives.ToggleButton, int> NavigationControlList =
            new Dictionary<System.Windows.Controls.Primitives.ToggleButton, int>();

        private readonly List<System.Windows.Controls.Primitives.ToggleButton> ControlList =
            new List<System.Windows.Controls.Primitives.ToggleButton>();

        /// <summary>
        /// The first hidden button met while skipping. If a wrapping walk comes back to it, every
        /// other candidate was hidden too, so the recursion stops instead of looping forever.
        /// </summary>
        private ToggleButton FirstSkippedControl;

        public RadioButtonGroup()
        {
            // Focusable lets the group take focus and hand it on in OnGotFocus; a null
            // FocusVisualStyle hides the group's own focus rectangle.
            Focusable = true;
            FocusVisualStyle = null;
            Orientation = System.Windows.Controls.Orientation.Horizontal;
            IsLoop = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Handled)
                return;
            // Only the two arrow keys along Orientation are handled; the other two arrows and all
            // other keys pass through unhandled.
            if ((e.Key == Key.Down && Orientation == System.Windows.Controls.Orientation.Vertical)
                    || (e.Key == Key.Right && Orientation == System.Windows.Controls.Orientation.Horizontal))
            {
                // FindIndex uses IsChecked, so a checked but hidden button counts as unchecked.
                // The result is then -1, and MoveNext starts from index 0.
                FocusNavigationIndex = ControlList.FindIndex(IsChecked);
                MoveNext();
                e.Handled = true;
            }
            else if ((e.Key == Key.Up && Orientation == System.Windows.Controls.Orientation.Vertical)
                    || (e.Key == Key.Left && Orientation == System.Windows.Controls.Orientation.Horizontal))
            {
                FocusNavigationIndex = ControlList.FindIndex(IsChecked);
                // From -1, MovePrevious jumps to the last button only when IsLoop is true; otherwise
                // nothing changes.
                MovePrevious();
                e.Handled = true;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            foreach (var cc in ControlList)
            {
                // Tabbing into the group lands on the checked button. If no button is both checked
                // and visible, focus stays on the group.
                if (IsChecked(cc))
                {
                    cc.Focus();
                    break;
                }
            }
        }

        /// <summary>
        /// Example: three buttons, the first one checked, the second hidden, IsLoop false. The
        /// index goes from 0 to 1, the hidden button is recorded and the method calls itself, the
        /// index goes to 2 and the third button becomes checked.
        /// </summary>
        private void MoveNext()
        {
            if (ControlList.Count == 0)
                return;
            if (FocusNavigationIndex < ControlList.Count - 1)
                FocusNavigationIndex++;
            else if (IsLoop)
                FocusNavigationIndex = 0;
            // Guards against an index left outside the list, for example after the list shrank.
            if (FocusNavigationIndex < 0 || FocusNavigationIndex > ControlList.Count - 1)
                return;
            ToggleButton control = ControlList[FocusNavigationIndex];
            if (control.IsVisible)
            {
                control.IsChecked = true;
                FirstSkippedControl = null;
                return;
            }

            // At the last button without wrapping there is nowhere further to go, so the walk ends
            // and the marker is cleared for the next key press.
            if (FocusNavigationIndex == ControlList.Count - 1 && !IsLoop)
                FirstSkippedControl = null;
            else if (FirstSkippedControl != control)
            {
                if (FirstSkippedControl == null)
                    FirstSkippedControl = control;
                MoveNext();
            }
            else
                FirstSkippedControl = null;
        }

        private void MovePrevious()
        {
            // Unlike MoveNext, this returns for a group with a single button as well as for an
            // empty one.
            if (ControlList.Count <= 1)
                return;
            if (FocusNavigationIndex > 0)
                FocusNavigationIndex--;
            else if (IsLoop)
                FocusNavigationIndex = ControlList.Count - 1;
            if (FocusNavigationIndex < 0 || FocusNavigationIndex > ControlList.Count - 1)
                return;
            ToggleButton control = ControlList[FocusNavigationIndex];
            if (control.IsVisible)
            {
                control.IsChecked = true;
                FirstSkippedControl = null;
                return;
            }

            // Mirrors MoveNext: the walk stops at the first button unless wrapping is on, and ends
            // when it returns to the first hidden button it recorded.
            if (FocusNavigationIndex == 0 && !IsLoop)
                FirstSkippedControl = null;
            else if (FirstSkippedControl != control)
            {
                if (FirstSkippedControl == null)
                    FirstSkippedControl = control;
                MovePrevious();
            }
            else
                FirstSkippedControl = null;
        }

        private bool IsChecked(ToggleButton tb)
        {
            // IsChecked is a nullable bool, so the indeterminate state counts as unchecked, as
            // does any hidden button.
            return tb != null && tb.IsVisible && (tb.IsChecked.HasValue && tb.IsChecked.Value);
        }

        //获取FocusNavigationIndex顺序
        public void NavigationControlListAdd(ToggleButton cc, int index)
        {
            if (cc == null)
                return;
            // The indexer adds a new entry or overwrites an existing one, so registering the same
            // button twice only updates its index.
            NavigationControlList[cc] = index;
            InitNavigationControl();
        }

        public void NavigationControlListRemove(ToggleButton cc)
        {
            if (!NavigationControlList.ContainsKey(cc))
                return;
            NavigationControlList.Remove(cc);
            InitNavigationControl();
        }

        //初始化集合
        private void InitNavigationControl()
        {
            ControlList.Clear();
            // Sorted by Index in ascending order; buttons with equal Index are all kept.
            ControlList.AddRange(NavigationControlList.OrderBy(item => item.Value).ToDictionary(item => item.Key, item => item.Value).Keys);
        }
    }
}
