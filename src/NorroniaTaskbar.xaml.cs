/*
 * Shows a horizontal strip of captions for child windows, where only a contiguous run of them fits
 * on screen at once. AllWindowList holds every registered window in display order, and
 * TaskbarItems, bound as the strip's items source, holds the visible run. Each list has a
 * dictionary keyed by Window that must change together with it. Adds, removals, activation, the
 * scroll buttons and width changes each end by growing or trimming the visible run until the strip
 * fits inside the control width less 50, then refreshing the buttons. Clicking a caption only
 * raises ClickWindowEvent, and dragging a caption onto another caption or onto the strip's grid
 * reorders both lists; TitleConverter shortens long caption titles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls
{
    /// <summary>
    /// NorroniaTaskbar.xaml 的交互逻辑
    /// </summary>
    public partial class NorroniaTaskbar : UserControl
    {
        public NorroniaTaskbar()
        {
            InitializeComponent();
            // Both lists are still empty here, so their counts match and both scroll buttons start
            // hidden.
            SetButtonVisibility();

            Taskbar.ItemsSource = TaskbarItems;
            // The same handler serves the strip and the control itself, so a wider strip or a
            // resized host both lead to a refit.
            Taskbar.SizeChanged += Taskbar_SizeChanged;
            SizeChanged += Taskbar_SizeChanged;

            leftbutton.Click += leftbutton_Click;
            rightbutton.Click += rightbutton_Click;
        }

        /// <summary>
        /// 任务条尺寸改变.
        /// *当窗体尺寸改变或增加减少时可能导致任务条尺寸改变
        /// </summary>
        void Taskbar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Refits the visible run after a width change: trims it when it overflows, otherwise
            // pulls in neighbours from AllWindowList, first on the right and then on the left.
            // Changes made by this control's own scroll and trim steps set IsSelfChangedSize and
            // are ignored here, so those steps do not trigger a second refit.
            if (IsSelfChangedSize == true)
            {
                return;
            }

            // Skips events that barely change the free space. Example: control 800 and strip 600
            // give a difference of 150; a later strip width of 600.5 gives 149.5, which is less
            // than 1 away from 150, so nothing is done.
            if (Math.Abs(Math.Abs(this.ActualWidth - 50 - Taskbar.ActualWidth) - LastLengthDiff) < 1)
            {
                return;
            }


            if (IsTaskbarTooLong == true)
            {
                if (ActiveWindow != null && TaskbarWinDic.ContainsKey(ActiveWindow.Window))
                {
                    // With the active window on the strip, trimming is done around it so it stays
                    // visible.
                    ScrollActiveWindowIntoTaskbar();
                }
                else if (TaskbarItems.Count > 1)
                {
                    // Otherwise one caption is dropped from the right end per event; the narrower
                    // strip can raise SizeChanged again, which trims further. The Count > 1 check
                    // always leaves at least one caption.
                    TaskbarWinDic.Remove(TaskbarItems[TaskbarItems.Count - 1].Window);
                    TaskbarItems.RemoveAt(TaskbarItems.Count - 1);
                }
            }
            else
            {
                // UpdateLayout inside the loops below changes the strip's width at once; unhooking
                // the handler keeps those changes from re-entering it mid-loop, and it is hooked
                // again after both loops.
                this.Taskbar.SizeChanged -= Taskbar_SizeChanged;
                // Stops once the strip overflows, every window is shown, or the last window is
                // already the last caption.
                while (IsTaskbarTooLong == false && TaskbarItems.Count < AllWindowList.Count
                    && TaskbarItems.LastOrDefault() != AllWindowList.LastOrDefault())
                {
                    if (TaskbarItems.Count == 0 || AllWindowList.Count == 0)
                    {
                        break;
                    }
                    if (TaskbarItems[TaskbarItems.Count - 1] != AllWindowList[AllWindowList.Count - 1])
                    {
                        // Example: AllWindowList [A,B,C,D] with [A,B] shown gives tindex 1, so C
                        // is appended; if the strip then overflows, C is taken back out and the
                        // loop ends.
                        int tindex = AllWindowList.IndexOf(TaskbarItems[TaskbarItems.Count - 1]);
                        if (tindex >= 0 && tindex < AllWindowList.Count - 1)
                        {
                            IsSelfChangedSize = true;
                            TaskbarItems.Add(AllWindowList[tindex + 1]);
                            TaskbarWinDic.Add(AllWindowList[tindex + 1].Window, AllWindowList[tindex + 1]);
                            // Forces a measure pass so IsTaskbarTooLong reads the new width
                            // straight away rather than after the next layout.
                            Taskbar.UpdateLayout();
                            if (IsTaskbarTooLong == true)
                            {
                                TaskbarWinDic.Remove(TaskbarItems[TaskbarItems.Count - 1].Window);
                                TaskbarItems.RemoveAt(TaskbarItems.Count - 1);
                                Taskbar.UpdateLayout();
                                IsSelfChangedSize = false;
                                break;
                            }
                            IsSelfChangedSize = false;
                        }
                    }
                }

                // Same growth on the left side, inserting the window that precedes the first
                // caption.
                while (IsTaskbarTooLong == false && TaskbarItems.Count < AllWindowList.Count
                    && TaskbarItems.FirstOrDefault() != AllWindowList.FirstOrDefault())
                {
                    if (TaskbarItems.Count == 0 || AllWindowList.Count == 0)
                    {
                        break;
                    }
                    if (TaskbarItems[0] != AllWindowList[0])
                    {
                        int tindex = AllWindowList.IndexOf(TaskbarItems[0]);
                        // tindex must be above 0, since the window at index 0 has no predecessor
                        // to insert.
                        if (tindex > 0 && tindex < AllWindowList.Count)
                        {
                            IsSelfChangedSize = true;
                            TaskbarItems.Insert(0, AllWindowList[tindex - 1]);
                            TaskbarWinDic.Add(AllWindowList[tindex - 1].Window, AllWindowList[tindex - 1]);
                            Taskbar.UpdateLayout();
                            if (IsTaskbarTooLong == true)
                            {
                                TaskbarWinDic.Remove(TaskbarItems[0].Window);
                                TaskbarItems.RemoveAt(0);
                                Taskbar.UpdateLayout();
                                IsSelfChangedSize = false;
                                break;
                            }
                            IsSelfChangedSize = false;
                        }
                    }
                }

                this.Taskbar.SizeChanged += Taskbar_SizeChanged;
            }
            SetButtonVisibility();
            // Stored so the next event can tell whether the free space really changed.
            LastLengthDiff = Math.Abs(this.ActualWidth - 50 - Taskbar.ActualWidth);
        }

        /// <summary>
        /// 添加子窗体至任务条
        /// </summary>
        public void AddWindow(Window win)
        {
            // A null window is ignored.
            if (win == null)
            {
                return;
            }
            // A window that is already registered is left as it is; its position and active state
            // do not change.
            if (AllWindowDic.ContainsKey(win) == false)
            {
                AddToTaskbar(new ChildWindowInfo { Window = win }, false);
            }
        }

        /// <summary>
        /// 添加已激活窗体至任务条
        /// </summary>
        public void AddActiveWindow(Window win)
        {
            if (win == null)
            {
                return;
            }
            // An already registered window is not made active here; SetActiveWindow does that.
            if (AllWindowDic.ContainsKey(win) == false)
            {
                AddToTaskbar(new ChildWindowInfo { Window = win }, true);
            }
        }

        /// <summary>
        /// 设置活动窗体至任务条
        /// </summary>
        public void SetActiveWindow(Window win)
        {
            ChildWindowInfo widInfo = null;

            if (win != null)
            {
                // A null or unregistered window leaves widInfo null, which clears the active
                // window instead.
                if (AllWindowDic.ContainsKey(win))
                {
                    widInfo = AllWindowDic[win];
                }
            }
            if (widInfo != null)
            {
                MySetActiveWindow(widInfo);
                // Brings the newly active caption onto the strip if it was scrolled out of view.
                ScrollActiveWindowIntoTaskbar();
            }
            else
            {
                UnActiveWindow();
            }
        }

        /// <summary>
        /// 取消活动窗体
        /// </summary>
        public void UnActiveWindow()
        {
            // Clears only the flag and the reference; the strip's contents and scroll position
            // stay as they are.
            if (ActiveWindow != null)
            {
                ActiveWindow.IsActived = false;
                ActiveWindow = null;
            }
        }

        /// <summary>
        /// 活动任务条非活动窗体下一个窗体
        /// </summary>
        public void ActiveNextWindow()
        {
            // Does not change ActiveWindow itself; it raises ClickWindowEvent for the window after
            // the active one in AllWindowList order, wrapping to the first.
            if (ActiveWindow != null)
            {
                int index = AllWindowList.IndexOf(ActiveWindow);
                // Example: with [A,B,C] and C active, index 2 is not below 2, so the else branch
                // raises the event for A. An active window missing from the list (index -1) also
                // falls through to A.
                if (index >= 0 && index < AllWindowList.Count - 1)
                {
                    OnClickWindow(AllWindowList[index + 1].Window);
                }
                else
                {
                    var wi = AllWindowList.FirstOrDefault();
                    if (wi != null)
                    {
                        OnClickWindow(wi.Window);
                    }
                }
            }
            else
            {
                // With no active window, the first registered window is chosen.
                var wi = AllWindowList.FirstOrDefault();
                if (wi != null)
                {
                    OnClickWindow(wi.Window);
                }
            }

            SetButtonVisibility();
        }

        /// <summary>
        /// 活动任务条非活动窗体上一个窗体
        /// </summary>
        public void ActivePreviousWindow()
        {
            // Goes on only if, among windows with ShowInTaskbar set, one is minimized, one is not
            // active, or more than one exists; otherwise nothing happens, not even a button
            // refresh.
            if (AllWindowList.Any(x => x.Window.ShowInTaskbar && x.Window.WindowState == WindowState.Minimized)
                    || AllWindowList.Any(x => x.Window.ShowInTaskbar && !x.Window.IsActive)
                    || AllWindowList.Count(x => x.Window.ShowInTaskbar) > 1)
            {
                if (ActiveWindow != null)
                {
                    int index = AllWindowList.IndexOf(ActiveWindow);
                    // Index 0, or -1 when the active window is missing, wraps to the last window.
                    // Example: with [A,B,C] and A active, the event is raised for C.
                    if (index > 0 && index <= AllWindowList.Count - 1)
                    {
                        OnClickWindow(AllWindowList[index - 1].Window);
                    }
                    else
                    {
                        var wi = AllWindowList.LastOrDefault();
                        if (wi != null)
                        {
                            OnClickWindow(wi.Window);
                        }
                    }
                }
                else
                {
                    var wi = AllWindowList.LastOrDefault();
                    if (wi != null)
                    {
                        OnClickWindow(wi.Window);
                    }
                }

                SetButtonVisibility();
            }

        }

        /// <summary>
        /// 移除任务条子窗体.
        /// *子窗体完全移除
        /// </summary>
        public void RemoveWindow(Window win)
        {
            if (win == null)
            {
                return;
            }

            ChildWindowInfo removeInfo = null;
            // The window leaves all four collections, so the lists and their dictionaries stay in
            // step.
            if (AllWindowDic.ContainsKey(win))
            {
                removeInfo = AllWindowDic[win];
                AllWindowList.Remove(removeInfo);
                AllWindowDic.Remove(win);
                if (TaskbarWinDic.ContainsKey(win))
                {
                    TaskbarItems.Remove(TaskbarWinDic[win]);
                    TaskbarWinDic.Remove(win);
                }

                // No replacement caption is pulled in here; the narrower strip's SizeChanged refit
                // does that.
                SetButtonVisibility();
            }

            // When win was not registered, removeInfo stays null, so this clears ActiveWindow only
            // if it was already null.
            if (removeInfo == ActiveWindow)
            {
                ActiveWindow = null;
            }
        }

        /// <summary>
        /// Registers wi at the end of AllWindowList. If the new caption makes the strip overflow,
        /// the SizeChanged refit deals with it, unless isactive leads to
        /// ScrollActiveWindowIntoTaskbar first.
        /// </summary>
        private void AddToTaskbar(ChildWindowInfo wi, bool isactive)
        {
            // 任务条已显示到最后一个窗体时才直接加入,否则新窗体留在右侧待滚动显示
            if (TaskbarItems.LastOrDefault() == AllWindowList.LastOrDefault())
            {
                // With both lists empty, both LastOrDefault calls return null and match, so the
                // first window goes straight onto the strip.
                TaskbarItems.Add(wi);
                TaskbarWinDic.Add(wi.Window, wi);
            }
            AllWindowList.Add(wi);
            AllWindowDic.Add(wi.Window, wi);
            if (isactive)
            {
                MySetActiveWindow(wi);
                ScrollActiveWindowIntoTaskbar();
            }
            SetButtonVisibility();
        }

        /// <summary>
        /// 滚动定位当前活动窗体按钮
        /// *当活动窗体不在任务条时被调用
        /// </summary>
        private void ScrollActiveWindowIntoTaskbar()
        {
            // Without an active window there is nothing to bring into view.
            if (ActiveWindow == null)
            {
                return;
            }

            // Active caption already shown: only overflow has to be removed, and removal never
            // touches the active one.
            if (TaskbarWinDic.ContainsKey(ActiveWindow.Window))
            {
                IsSelfChangedSize = true;
                while (IsTaskbarTooLong == true)
                {
                    // Trims from the right unless the active caption is last, then from the left.
                    // The loop stops when the strip fits or when the active caption is the only
                    // one left.
                    if (TaskbarItems.LastOrDefault() != ActiveWindow)
                    {
                        TaskbarWinDic.Remove(TaskbarItems[TaskbarItems.Count - 1].Window);
                        TaskbarItems.RemoveAt(TaskbarItems.Count - 1);
                        Taskbar.UpdateLayout();
                    }
                    else if (TaskbarItems.FirstOrDefault() != ActiveWindow)
                    {
                        TaskbarWinDic.Remove(TaskbarItems[0].Window);
                        TaskbarItems.RemoveAt(0);
                        Taskbar.UpdateLayout();
                    }
                    else
                    {
                        break;
                    }
                }

                SetButtonVisibility();
                IsSelfChangedSize = false;
            }
            else
            {
                // Active caption not shown: scroll one window at a time toward it. Example:
                // AllWindowList [A..F] with [C,D] shown and A active gives index 0, below C's
                // index 2, so the strip scrolls left until A is the first caption.
                int index = AllWindowList.IndexOf(ActiveWindow);
                if (index >= 0 && index < AllWindowList.IndexOf(TaskbarItems.FirstOrDefault()))
                {
                    while (ActiveWindow != TaskbarItems.FirstOrDefault())
                    {
                        IsSelfChangedSize = true;
                        ScrollLeftOneWindow();
                        IsSelfChangedSize = false;
                    }
                }
                else if (index < AllWindowList.Count && index > AllWindowList.IndexOf(TaskbarItems.LastOrDefault()))
                {
                    while (ActiveWindow != TaskbarItems.LastOrDefault())
                    {
                        IsSelfChangedSize = true;
                        ScrollRightOneWindow();
                        IsSelfChangedSize = false;
                    }
                }
                // Keeps the scroll buttons in step with whichever branch ran.
                SetButtonVisibility();
            }
        }

        /// <summary>
        /// 任务条向左滚动
        /// </summary>
        private void ScrollLeftOneWindow()
        {
            // Nothing to scroll when either list is empty.
            if (TaskbarItems.Count == 0 || AllWindowList.Count == 0)
            {
                return;
            }

            // When the first caption is already the first window, left scrolling does nothing.
            if (TaskbarItems[0] != AllWindowList[0])
            {
                int index = AllWindowList.IndexOf(TaskbarItems[0]);
                if (index > 0 && index < AllWindowList.Count)
                {
                    IsSelfChangedSize = true;
                    // Example: AllWindowList [A,B,C,D,E] with [C,D] shown inserts B to give
                    // [B,C,D]; if that overflows, D is dropped, leaving [B,C].
                    TaskbarItems.Insert(0, AllWindowList[index - 1]);
                    TaskbarWinDic.Add(AllWindowList[index - 1].Window, AllWindowList[index - 1]);
                    Taskbar.UpdateLayout();
                    while (IsTaskbarTooLong == true)
                    {
                        // Always keeps at least one caption, even if a single one is wider than
                        // the space.
                        if (TaskbarItems.Count <= 1)
                        {
                            break;
                        }
                        TaskbarWinDic.Remove(TaskbarItems[TaskbarItems.Count - 1].Window);
                        TaskbarItems.RemoveAt(TaskbarItems.Count - 1);
                        Taskbar.UpdateLayout();
                    }
                    SetButtonVisibility();
                    IsSelfChangedSize = false;
                }
            }
        }

        /// <summary>
        /// 任务条向右滚动
        /// </summary>
        private void ScrollRightOneWindow()
        {
            // Unlike scrolling left, an empty strip is allowed here, so this can fill an empty
            // strip from its first window.
            if (AllWindowList.Count == 0)
            {
                return;
            }

            // 任务条为空时 index 为 -1,从第一个窗体开始显示
            if (TaskbarItems.LastOrDefault() != AllWindowList[AllWindowList.Count - 1])
            {
                int index = AllWindowList.IndexOf(TaskbarItems.LastOrDefault());
                if (index >= -1 && index < AllWindowList.Count - 1)
                {
                    IsSelfChangedSize = true;
                    // Example: AllWindowList [A,B,C,D,E] with [B,C] shown appends D; if that
                    // overflows, B is dropped from the front, leaving [C,D].
                    TaskbarItems.Add(AllWindowList[index + 1]);
                    TaskbarWinDic.Add(AllWindowList[index + 1].Window, AllWindowList[index + 1]);
                    Taskbar.UpdateLayout();
                    while (IsTaskbarTooLong == true)
                    {
                        if (TaskbarItems.Count <= 1)
                        {
                            break;
                        }
                        TaskbarWinDic.Remove(TaskbarItems[0].Window);
                        TaskbarItems.RemoveAt(0);
                        Taskbar.UpdateLayout();
                    }
                    SetButtonVisibility();
                    IsSelfChangedSize = false;
                }
            }
        }

        /// <summary>
        /// 设置当前活动窗体
        /// </summary>
        private void MySetActiveWindow(ChildWindowInfo wi)
        {
            // Clears the old flag before setting the new one, so this path leaves at most one
            // ChildWindowInfo flagged active.
            if (ActiveWindow != null)
            {
                ActiveWindow.IsActived = false;
            }
            wi.IsActived = true;
            ActiveWindow = wi;
        }

        /// <summary>
        /// 设置向左向右按钮可见性
        /// </summary>
        private void SetButtonVisibility()
        {
            // Equal counts mean every window is shown, because the visible run only ever holds
            // registered windows. Hidden, unlike Collapsed, keeps the buttons' layout space.
            if (TaskbarItems.Count == AllWindowList.Count)
            {
                leftbutton.Visibility = System.Windows.Visibility.Hidden;
                rightbutton.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                leftbutton.Visibility = System.Windows.Visibility.Visible;
                rightbutton.Visibility = System.Windows.Visibility.Visible;

                // Left is disabled when the strip already starts at the first window, and right
                // when it ends at the last one.
                if (TaskbarItems.FirstOrDefault() == AllWindowList.FirstOrDefault())
                {
                    leftbutton.IsEnabled = false;
                }
                else
                {
                    leftbutton.IsEnabled = true;
                }
                if (TaskbarItems.LastOrDefault() == AllWindowList.LastOrDefault())
                {
                    rightbutton.IsEnabled = false;
                }
                else
                {
                    rightbutton.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Raised with the window of a clicked caption, or the one chosen by ActiveNextWindow or
        /// ActivePreviousWindow; the control never activates a window on a click itself.
        /// </summary>
        public event System.Action<System.Windows.Window> ClickWindowEvent;

        /// <summary>
        /// With no subscribers, the click is dropped.
        /// </summary>
        private void OnClickWindow(Window win)
        {
            if (this.ClickWindowEvent != null)
            {
                this.ClickWindowEvent.Invoke(win);
            }
        }
        /// <summary>
        /// Raised on a right-button release over a caption, passing the caption label as well as
        /// its window.
        /// </summary>
        public event System.Action<System.Windows.UIElement, System.Windows.Window> Caption_MouseRightButtonUpEvent;

        private void OnCaption_MouseRightButtonUp(UIElement ui, Window win)
        {
            if (this.Caption_MouseRightButtonUpEvent != null)
            {
                this.Caption_MouseRightButtonUpEvent.Invoke(ui, win);
            }
        }

        #region 按钮事件
        /// <summary>
        /// A left release is counted as a click only when no drag-related skip is pending, the
        /// right button is not held, and the sender is a caption label bound to a ChildWindowInfo.
        /// </summary>
        private void Part_Caption_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseUpsToSkip > 0)
            {
                // Uses up the one release that Part_Caption_MouseEnter set aside when the pointer
                // entered with the left button held.
                mouseUpsToSkip--;
                return;
            }

            // A left release while the right button is held is ignored.
            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                return;
            }

            var lb = sender as Label;
            if (lb != null)
            {
                var wi = lb.DataContext as ChildWindowInfo;
                if (wi != null)
                {
                    OnClickWindow(wi.Window);
                }
            }
        }

        #endregion region 按钮事件

        private void rightbutton_Click(object sender, RoutedEventArgs e)
        {
            // Reveals one more window on the right, dropping captions on the left until the strip
            // fits.
            ScrollRightOneWindow();
        }

        private void leftbutton_Click(object sender, RoutedEventArgs e)
        {
            // Reveals one more window on the left, dropping captions on the right until the strip
            // fits.
            ScrollLeftOneWindow();
        }

        #region 拖动任务条事件

        /// <summary>
        /// Records where the press started and which caption it was on, as the starting point for a
        /// possible drag in Part_Caption_MouseMove.
        /// </summary>
        private void Part_Caption_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as Label;
            if (lb != null && lb.DataContext is ChildWindowInfo)
            {
                IsDraging = false;
                MouseDownPoint = Mouse.GetPosition(this);
                ClickWindowInfo = lb.DataContext as ChildWindowInfo;
            }
        }
        private void Part_Caption_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A right release while the left button is held, as during a drag, raises no event.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            var lb = sender as Label;
            if (lb != null)
            {
                var wi = lb.DataContext as ChildWindowInfo;
                if (wi != null)
                {
                    OnCaption_MouseRightButtonUp(lb, wi.Window);
                }
            }
        }
        /// <summary>
        /// Entering a caption with the left button up clears all drag state.
        /// </summary>
        private void Part_Caption_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                IsDraging = false;
                MouseDownPoint = default(Point);
                ClickWindowInfo = null;
                mouseUpsToSkip = 0;
            }
            else
            {
                // Entering with the left button held skips the next left release, so ending a drag
                // over this caption is not taken as a click.
                mouseUpsToSkip = 1;
                if (IsDraging == false)
                {
                    // A press that began outside any drag cannot start one from this caption.
                    MouseDownPoint = default(Point);
                    ClickWindowInfo = null;
                }
            }
        }
        private void Part_Caption_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only once per press, only while the left button is down, and only
            // after a press on a caption.
            if (IsDraging == true || Mouse.LeftButton != MouseButtonState.Pressed || ClickWindowInfo == null)
            {
                return;
            }
            else
            {
                // Manhattan distance threshold. Example: a press at (10,10) with the pointer now
                // at (11,12) gives 1 + 2 = 3, which is not below 3, so the drag starts.
                if (Math.Abs(MouseDownPoint.X - Mouse.GetPosition(this).X) + Math.Abs(MouseDownPoint.Y - Mouse.GetPosition(this).Y) < 3)
                {
                    return;
                }

                IsDraging = true;

                // The payload is keyed by the ChildWindowInfo type, which the drop handler checks
                // for.
                var data = new DataObject(typeof(ChildWindowInfo), ClickWindowInfo);
                // 异步拖动.
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // DoDragDrop blocks until the drop ends; posting it through the dispatcher
                        // lets the current mouse-move handler return first.
                        System.Windows.DragDrop.DoDragDrop(this, data, System.Windows.DragDropEffects.Move);
                    }));

            }
        }
        /// <summary>
        /// Reorders only captions that are shown. Both lists are reordered together, so the shown
        /// run stays in the same order as AllWindowList, and TaskbarWinDic keeps its keys because
        /// membership does not change.
        /// </summary>
        private void Part_Caption_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ChildWindowInfo)))
            {
                var wi = e.Data.GetData(typeof(ChildWindowInfo)) as ChildWindowInfo;
                if (wi == null)
                {
                    return;
                }

                // Marked handled so the drop is not also processed by the containing element.
                e.Handled = true;

                if (sender is Grid)
                {
                    // Dropping on the grid moves the dragged caption to the end of the shown run;
                    // dropping the caption that is already last does nothing.
                    if (TaskbarWinDic.ContainsKey(wi.Window) && wi != TaskbarItems.LastOrDefault())
                    {
                        AllWindowList.Remove(wi);
                        // wi is still in TaskbarItems but not last, so the last caption is a
                        // different window. Example: AllWindowList [A,B,C,D] with [A,B,C] shown
                        // and A dropped becomes [B,C,A,D].
                        int tmaxindex = AllWindowList.IndexOf(TaskbarItems.LastOrDefault());
                        if (tmaxindex >= 0 && tmaxindex < AllWindowList.Count - 1)
                        {
                            AllWindowList.Insert(tmaxindex + 1, wi);
                        }
                        else
                        {
                            AllWindowList.Add(wi);
                        }

                        IsSelfChangedSize = true;
                        TaskbarItems.Remove(wi);
                        TaskbarItems.Add(wi);
                        IsSelfChangedSize = false;
                    }
                }
                else if (sender is Label)
                {
                    var lb = sender as Label;
                    var wi2 = lb.DataContext as ChildWindowInfo;
                    if (wi2 != null && wi2 != wi && TaskbarWinDic.ContainsKey(wi.Window))
                    {
                        var labelScreenRect = ViewHelper.GetScreenViewRect(lb);
                        var labelInWindow = lb.TranslatePoint(new Point(0, 0), Window.GetWindow(this));

                        Point pointInLabel = e.GetPosition(lb);
                        // Compares the drop point, in label coordinates, with a threshold made
                        // from half the width of the rectangle that ViewHelper.GetScreenViewRect
                        // returns, its left edge, and the label's offset within its window. Past
                        // the threshold, the dragged caption goes after the target; otherwise it
                        // goes before it.
                        if (pointInLabel.X > labelScreenRect.Left + labelScreenRect.Width / 2 - labelInWindow.X)
                        {
                            AllWindowList.Remove(wi);
                            int tindex = AllWindowList.IndexOf(wi2);
                            // When the target is the last window, appending has the same effect as
                            // inserting after it.
                            if (tindex >= 0 && tindex < AllWindowList.Count - 1)
                            {
                                AllWindowList.Insert(tindex + 1, wi);
                            }
                            else
                            {
                                AllWindowList.Add(wi);
                            }

                            IsSelfChangedSize = true;
                            TaskbarItems.Remove(wi);
                            tindex = TaskbarItems.IndexOf(wi2);
                            if (tindex >= 0 && tindex < TaskbarItems.Count - 1)
                            {
                                TaskbarItems.Insert(tindex + 1, wi);
                            }
                            else
                            {
                                TaskbarItems.Add(wi);
                            }

                            IsSelfChangedSize = false;
                        }
                        else
                        {
                            AllWindowList.Remove(wi);
                            int tindex = AllWindowList.IndexOf(wi2);
                            // When the target is at index 0, or is not found, the dragged window
                            // goes to the front.
                            if (tindex > 0 && tindex < AllWindowList.Count)
                            {
                                AllWindowList.Insert(tindex, wi);
                            }
                            else
                            {
                                AllWindowList.Insert(0, wi);
                            }

                            IsSelfChangedSize = true;
                            TaskbarItems.Remove(wi);
                            tindex = TaskbarItems.IndexOf(wi2);
                            if (tindex > 0 && tindex < TaskbarItems.Count)
                            {
                                TaskbarItems.Insert(tindex, wi);
                            }
                            else
                            {
                                TaskbarItems.Insert(0, wi);
                            }

                            IsSelfChangedSize = false;
                        }
                    }
                }

                // The ends of the shown run may have changed, so the button states are recomputed.
                SetButtonVisibility();
            }
        }
        #endregion 拖动任务条事件


        #region 属性变更
        /// <summary>
        /// Style for the caption labels, null by default.
        /// </summary>
        public static readonly DependencyProperty TaskLabelStyleProperty =
            DependencyProperty.Register("TaskLabelStyle", typeof(System.Windows.Style), typeof(NorroniaTaskbar), new UIPropertyMetadata(null));
        public System.Windows.Style TaskLabelStyle
        {
            get
            {
                return (System.Windows.Style)GetValue(TaskLabelStyleProperty);
            }
            set
            {
                this.SetValue(TaskLabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Style for the left scroll button, null by default.
        /// </summary>
        public static readonly DependencyProperty TaskLeftButtonStyleProperty =
            DependencyProperty.Register("TaskLeftButtonStyle", typeof(System.Windows.Style), typeof(NorroniaTaskbar), new UIPropertyMetadata(null));
        public System.Windows.Style TaskLeftButtonStyle
        {
            get
            {
                return (System.Windows.Style)GetValue(TaskLeftButtonStyleProperty);
            }
            set
            {
                this.SetValue(TaskLeftButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Style for the right scroll button, null by default.
        /// </summary>
        public static readonly DependencyProperty TaskRightButtonStyleProperty =
            DependencyProperty.Register("TaskRightButtonStyle", typeof(System.Windows.Style), typeof(NorroniaTaskbar), new UIPropertyMetadata(null));
        public System.Windows.Style TaskRightButtonStyle
        {
            get
            {
                return (System.Windows.Style)GetValue(TaskRightButtonStyleProperty);
            }
            set
            {
                this.SetValue(TaskRightButtonStyleProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// 判断任务条尺寸是父容器宽度是否太长.
        /// *true为很长(超出父容器宽度)
        /// *false为不长(没超出父容器宽度)
        /// </summary>
        bool IsTaskbarTooLong
        {
            get
            {
                // Example: a control 800 wide leaves 750, so a strip of 751 counts as too long and
                // one of exactly 750 does not.
                return (Taskbar.ActualWidth > (this.ActualWidth - 50)) ? true : false;
            }
        }

        /// <summary>
        /// 当任务条尺寸改变并手动改变子窗体尺寸时设值为true
        /// </summary>
        private bool IsSelfChangedSize = false;
        /// <summary>
        /// 记录任务条和父容器差.
        /// *用于窗体滚动时收集更多窗体
        /// </summary>
        private double LastLengthDiff = 0;

        /// <summary>
        /// Shown run is the contiguous run of AllWindowList that the strip displays; ActiveWindow
        /// may point to a window outside it.
        /// </summary>
        ChildWindowInfo ActiveWindow;
        /// <summary>
        /// Bound as the strip's items source in the constructor, so every Add, Insert or Remove
        /// updates the displayed captions.
        /// </summary>
        ObservableCollection<ChildWindowInfo> TaskbarItems = new ObservableCollection<ChildWindowInfo>();
        /// <summary>
        /// Mirrors TaskbarItems by window. Each key must also be a key of AllWindowDic, and Add
        /// throws if a window is already present.
        /// </summary>
        Dictionary<Window, ChildWindowInfo> TaskbarWinDic = new Dictionary<Window, ChildWindowInfo>();
        /// <summary>
        /// Full display order of all registered windows; scrolling and next/previous selection walk
        /// this list.
        /// </summary>
        List<ChildWindowInfo> AllWindowList = new List<ChildWindowInfo>();
        /// <summary>
        /// Mirrors AllWindowList by window and is what AddWindow checks to reject duplicates.
        /// </summary>
        Dictionary<Window, ChildWindowInfo> AllWindowDic = new Dictionary<Window, ChildWindowInfo>();

        #region 拖动任务条
        /// <summary>
        /// Starts true, so Part_Caption_MouseMove cannot start a drag until a left press on a
        /// caption resets it.
        /// </summary>
        private bool IsDraging = true;
        private Point MouseDownPoint = new Point();
        private ChildWindowInfo ClickWindowInfo;
        #endregion
        /// <summary>
        /// Number of upcoming left releases that Part_Caption_MouseLeftButtonUp should ignore; it
        /// is only ever set to 0 or 1.
        /// </summary>
        private int mouseUpsToSkip = 0;/// 为了解决第一次拖动失效的问题
    }

    /// <summary>
    /// Shortens caption titles for display and serves as both the markup extension and the
    /// converter it provides.
    /// </summary>
    internal class TitleConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The single shared instance that every markup use receives.
        /// </summary>
        private static TitleConverter SelfConverter = new TitleConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is String)
            {
                string title = (value as String);
                // Only titles longer than 13 characters are cut, to the first 10 characters plus
                // "...". Example: a 20-character title becomes 13 characters, and a 13-character
                // title is kept whole.
                if (title.Length > 13)
                {
                    title = title.Substring(0, 10) + "...";
                }
                return title;
            }
            else
            {
                // Any value that is not a string, including null, gives null.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one way; nothing is converted back.
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the shared static instance instead of this one, so each markup use reuses a
            // single converter.
            return SelfConverter;
        }
    }
}
