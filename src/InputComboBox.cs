/*
 * Turns a TextBox into a typed-search dropdown: a Popup holding a DataGrid opens beneath the box,
 * and the chosen row becomes ResultItem. Each text edit or button click asks ItemsFilterCommand
 * whether to show the list. If the answer is true, ItemsSource is copied into SelfDataSource,
 * which the grid is bound to, and queued items from earlier runs are dropped by a counter check.
 * Arrow, page, Enter and Escape keys drive SelectedIndex and commit or close. Committing writes
 * ResultItem, whose change handler writes the ViewPath property back into Text, and two flags stop
 * that write from looping back. The popup and grid are built lazily by InitView and discarded by
 * UnloadView on unload, style change or theme change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections;
using QuadeRia.Common;
using QuadeRia.Common.Helpers;
using System.Collections.ObjectModel;
using System.Windows.Media.Effects;
using System.Collections.Specialized;
using System.Reflection;
using QuadeRia.Common.Windows;

namespace QuadeRia.Controls
{
    /// <summary>
    /// Declares the named template part that OnApplyTemplate looks up and wires as the dropdown
    /// toggle.
    /// </summary>
    [TemplatePart(Name = "ContentButton", Type = typeof(ToggleButton))]
    public class InputComboBox : TextBox
    {
        /// <summary>
        /// Set just around an internal ResultItem assignment so OnResultItemChanged takes the
        /// update-text branch even when the new value is null; OnResultItemChanged clears it again.
        /// </summary>
        bool IsSelfResultItemChanged;//是ResultItem由自己更改的
        /// <summary>
        /// Set just around an internal Text assignment so the OnTextChanged override returns at
        /// once instead of clearing ResultItem or re-running the filter.
        /// </summary>
        bool IsSelfInputTextChanged;//是InputText由自己更改的
        #region 字段

        /// <summary>
        /// True between InitView and UnloadView, meaning window, CoreDataGrid and OwnerWindow
        /// exist; code that touches the popup checks it first and builds the view if needed.
        /// </summary>
        bool IsInitView;
        ToggleButton ContentButton;
        /// <summary>
        /// Created by InitView and set to null by UnloadView, so any handler that can run after
        /// teardown checks it for null.
        /// </summary>
        Popup window;
        DataGrid CoreDataGrid;
        /// <summary>
        /// Kept so UnloadView can detach the StateChanged and MouseDown handlers from the same
        /// window InitView attached them to.
        /// </summary>
        Window OwnerWindow;
        #endregion

        #region 依赖属性
        /// <summary>
        /// 选择下标
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(InputComboBox), new UIPropertyMetadata(0));

        /// <summary>
        /// 选择项
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(InputComboBox), new UIPropertyMetadata(null));

        /// <summary>
        /// 数据集合
        /// </summary>
        public static readonly DependencyProperty SelfDataSourceProperty = DependencyProperty.Register("SelfDataSource", typeof(ObservableCollection<object>), typeof(InputComboBox), new UIPropertyMetadata(null));

        /// <summary>
        /// 弹出框的最大高度属性
        /// </summary>
        public static readonly DependencyProperty MaxListHeightProperty = DependencyProperty.Register("MaxListHeight", typeof(double), typeof(InputComboBox), new FrameworkPropertyMetadata(100d));
        /// <summary>
        /// 弹出框的最小高度属性
        /// </summary>
        public static readonly DependencyProperty MinListHeightProperty = DependencyProperty.Register("MinListHeight", typeof(double), typeof(InputComboBox), new FrameworkPropertyMetadata(40d));
        /// <summary>
        /// 弹出框的宽度属性
        /// </summary>
        public static readonly DependencyProperty ListWidthProperty = DependencyProperty.Register("ListWidth", typeof(double), typeof(InputComboBox), new FrameworkPropertyMetadata(200d));
        /// <summary>
        /// 数据来源属性，可以存放IEnumerable<Model>或者DataTable等数据
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(InputComboBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// grid的列集合
        /// </summary>
        public static readonly DependencyProperty DataGridColumnsProperty = DependencyProperty.Register("DataGridColumns", typeof(ObservableCollection<DataGridColumn>), typeof(InputComboBox), new UIPropertyMetadata(null));
        /// <summary>
        /// 分页的长度
        /// </summary>
        public static readonly DependencyProperty PageLengthProperty = DependencyProperty.Register("PageLength", typeof(int), typeof(InputComboBox), new UIPropertyMetadata(0));
        /// <summary>
        /// 下拉按钮是否可见
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty = DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(InputComboBox), new UIPropertyMetadata(Visibility.Visible));
        /// <summary>
        /// 绑定到模型中的属性路径
        /// </summary>
        public static readonly DependencyProperty ViewPathProperty = DependencyProperty.Register("ViewPath", typeof(string), typeof(InputComboBox), new UIPropertyMetadata(null));
        /// <summary>
        /// DataGrid列标题的高度
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderHeightProperty = DependencyProperty.Register("ColumnHeaderHeight", typeof(int), typeof(InputComboBox), new UIPropertyMetadata(int.MinValue));
        /// <summary>
        /// 弹出关闭的事件命令
        /// </summary>

        public static readonly DependencyProperty PopupClosedCommandProperty = DependencyProperty.Register("PopupClosedCommand", typeof(ICommand), typeof(InputComboBox), new UIPropertyMetadata(null));

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding carry the committed item back to the source,
        /// and the change callback keeps Text in step with every new value, whether it comes from a
        /// binding or from code.
        /// </summary>
        public static readonly DependencyProperty ResultItemProperty = DependencyProperty.Register("ResultItem", typeof(object), typeof(InputComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => { if (o is InputComboBox)(o as InputComboBox).OnResultItemChanged(); }));

        /// <summary>
        /// DataGrid的样式属性
        /// </summary>
        public static readonly DependencyProperty DataGridStyleProperty = DependencyProperty.Register("DataGridStyle", typeof(Style), typeof(InputComboBox), new UIPropertyMetadata(null));
        /// <summary>
        /// Button的样式属性
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(InputComboBox), new UIPropertyMetadata(null));
        /// <summary>
        /// 筛选的命令
        /// </summary>
        public static readonly DependencyProperty ItemsFilterCommandProperty = DependencyProperty.Register("ItemsFilterCommand", typeof(Func<string, OperationType, bool>), typeof(InputComboBox));
        /// <summary>
        /// 特定操作时获取要确定的值
        /// </summary>
        public static readonly DependencyProperty GetItemCommandProperty = DependencyProperty.Register("GetItemCommand", typeof(Func<string, OperationType, object>), typeof(InputComboBox));
        /// <summary>
        /// 失去焦点的命令
        /// </summary>
        public static readonly DependencyProperty LostFocusCommandProperty = DependencyProperty.Register("LostFocusCommand", typeof(Func<string, Tuple<bool, object>>), typeof(InputComboBox));
        /// <summary>
        /// 当回车时触发特定动作(做一些你自己的操作)
        /// </summary>
        public static readonly DependencyProperty OnEnterKeyDownActionProperty = DependencyProperty.Register("OnEnterKeyDownAction", typeof(Action), typeof(InputComboBox));
        #endregion
        #region CLR属性

        /// <summary>
        /// Generation counter for filter runs; only the ChangedTime getter advances it, while
        /// queued callbacks read this field directly so that reading does not advance it.
        /// </summary>
        long changedtime;
        /// <summary>
        /// Each read returns a new generation number, so items queued by an earlier filter run
        /// carry a stale number and are skipped once a newer run has started.
        /// </summary>
        private long ChangedTime
        {
            get
            {
                changedtime++;
                // Wraps to 0 just before long.MaxValue so the increment can never overflow.
                if (changedtime == long.MaxValue)
                {
                    changedtime = 0;
                }
                return changedtime;
            }
        }

        /// <summary>
        /// 选择下标
        /// </summary>
        internal int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// 选择项
        /// </summary>

        internal object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// 数据集合
        /// </summary>
        public ObservableCollection<object> SelfDataSource
        {
            get { return (ObservableCollection<object>)GetValue(SelfDataSourceProperty); }
            set { SetValue(SelfDataSourceProperty, value); }
        }

        /// <summary>
        /// 获取或设置弹出框的最大高度属性
        /// </summary>
        public double MaxListHeight
        {
            get { return (double)GetValue(MaxListHeightProperty); }
            set { SetValue(MaxListHeightProperty, value); }
        }
        /// <summary>
        /// 获取或设置弹出框的最小高度属性
        /// </summary>
        public double MinListHeight
        {
            get { return (double)GetValue(MinListHeightProperty); }
            set { SetValue(MinListHeightProperty, value); }
        }
        /// <summary>
        /// 获取或设置弹出框的宽度属性
        /// </summary>
        public double ListWidth
        {
            get { return (double)GetValue(ListWidthProperty); }
            set { SetValue(ListWidthProperty, value); }
        }
        /// <summary>
        /// 数据来源属性，可以存放IEnumerable<Model>或者DataTable等数据
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// DataGrid列信息
        /// </summary>
        public ObservableCollection<DataGridColumn> DataGridColumns
        {
            get { return (ObservableCollection<DataGridColumn>)GetValue(DataGridColumnsProperty); }
            set { SetValue(DataGridColumnsProperty, value); }
        }
        /// <summary>
        /// 分页的长度
        /// </summary>
        public int PageLength
        {
            get { return (int)GetValue(PageLengthProperty); }
            set { SetValue(PageLengthProperty, value); }
        }
        /// <summary>
        /// 下拉按钮是否可见
        /// </summary>
        public Visibility ButtonVisibility
        {
            get { return (Visibility)GetValue(ButtonVisibilityProperty); }
            set { SetValue(ButtonVisibilityProperty, value); }
        }
        /// <summary>
        /// 绑定到模型中的属性路径
        /// </summary>
        public string ViewPath
        {
            get { return (string)GetValue(ViewPathProperty); }
            set { SetValue(ViewPathProperty, value); }
        }
        /// <summary>
        /// DataGrid列标题的高度
        /// </summary>
        public int ColumnHeaderHeight
        {
            get { return (int)GetValue(ColumnHeaderHeightProperty); }
            set { SetValue(ColumnHeaderHeightProperty, value); }
        }
        /// <summary>
        /// 弹出关闭的事件命令
        /// </summary>
        public ICommand PopupClosedCommand
        {
            get { return (ICommand)GetValue(PopupClosedCommandProperty); }
            set { SetValue(PopupClosedCommandProperty, value); }
        }


        /// <summary>
        /// 最后确定的值
        /// </summary>
        public object ResultItem
        {
            get
            {
                return GetValue(ResultItemProperty);
            }
            set
            {
                // SetValue raises no change callback when the value is unchanged, so re-assigning
                // the same non-null item calls the handler directly to refresh Text. Bindings call
                // SetValue themselves and skip this getter/setter pair.
                if (ResultItem == value
                    && value != null)
                {
                    OnResultItemChanged();
                }
                SetValue(ResultItemProperty, value);
            }
        }

        /// <summary>
        /// Syncs Text to ResultItem and decides whether the popup closes. For a non-null item, or
        /// any assignment made internally, Text becomes the item's ViewPath value and the popup is
        /// left as it is. For a null assigned from outside, Text is cleared and the popup closes.
        /// Example: with ViewPath "Code" and an item whose Code is "A01", Text becomes "A01" and
        /// the caret moves to the end.
        /// </summary>
        internal void OnResultItemChanged()
        {
            bool needclose = true;
            if (ResultItem != null
                || IsSelfResultItemChanged)//如果是自己修改ResultItem时就更新text
            {
                // Returns null when ResultItem is null, ViewPath is null or the property is
                // missing; Text is then left as it is rather than cleared.
                object viewValue = GetViewValue(ResultItem, this.ViewPath);
                if (viewValue != null)
                {
                    // Guards the Text write so the OnTextChanged override ignores it and does not
                    // re-run the filter for text the control produced itself.
                    IsSelfInputTextChanged = true;
                    this.Text = viewValue.ToString();
                    IsSelfInputTextChanged = false;
                }
                needclose = false;
                // Clears the flag here as well as at the call sites, so a value that arrived
                // through a binding is never treated as an internal one.
                IsSelfResultItemChanged = false;
            }
            else
            {
                // An outside null, for example from a cleared binding or from LostFocusCommand or
                // GetItemCommand returning null, empties the box without triggering a new filter
                // run.
                IsSelfInputTextChanged = true;
                this.Text = string.Empty;
                IsSelfInputTextChanged = false;
            }
            // Puts the caret after the written text so further typing appends to it.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                SelectionStart = this.Text.Length;
            }
            if (window != null)
            {
                if (needclose)
                {
                    window.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// DataGrid的样式属性
        /// </summary>
        public Style DataGridStyle
        {
            get { return (Style)GetValue(DataGridStyleProperty); }
            set { SetValue(DataGridStyleProperty, value); }
        }
        /// <summary>
        /// Button的样式属性
        /// </summary>
        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }
        #endregion


        /// <summary>
        /// The column collection is created here, and its change handler is attached only to this
        /// instance. Loaded and Unloaded handle the theme subscription and the teardown of the
        /// popup.
        /// </summary>
        public InputComboBox()
        {
            SelfDataSource = new ObservableCollection<object>();

            DataGridColumns = new ObservableCollection<DataGridColumn>();
            // Keeps an already built grid in step when columns are added or removed after
            // InitView.
            DataGridColumns.CollectionChanged += new NotifyCollectionChangedEventHandler(DataGridColumns_CollectionChanged);
            Loaded += new RoutedEventHandler(InputComboBox_Loaded);
            Unloaded += new RoutedEventHandler(InputComboBox_Unloaded);
        }


        /// <summary>
        /// Makes the control look up its default style by its own type instead of inheriting the
        /// TextBox style.
        /// </summary>
        static InputComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputComboBox), new FrameworkPropertyMetadata(typeof(InputComboBox)));
        }

        /// <summary>
        /// Finds the toggle button in the current template and wires it; a control without that
        /// part still works through the keyboard.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detaches from the previous template's button so applying a new template does not
            // leave a second Click handler behind.
            if (ContentButton != null)
            {
                ContentButton.Click -= new RoutedEventHandler(Button_Click);
            }
            ContentButton = this.Template.FindName("ContentButton", this) as ToggleButton;
            if (ContentButton != null)
            {
                // Starts unchecked; window_Opened and window_Closed keep IsChecked in step with
                // the popup from then on.
                ContentButton.IsChecked = false;
                ContentButton.Click += new RoutedEventHandler(Button_Click);
                // A non-focusable button leaves keyboard focus in the text box when clicked, so
                // typing can continue straight after opening the list.
                ContentButton.Focusable = false;
                // Sets the DataContext to the control so the path-only bindings below resolve
                // against its properties.
                ContentButton.DataContext = this;
                ContentButton.SetBinding(ToggleButton.VisibilityProperty, "ButtonVisibility");
                ContentButton.SetBinding(ToggleButton.StyleProperty, "ButtonStyle");
            }
        }

        /// <summary>
        /// Removing before adding keeps a single subscription even when Loaded fires more than once
        /// for the same instance.
        /// </summary>
        private void InputComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            WPFApplication wa = WPFApplication.Current as WPFApplication;
            if (wa != null)
            {
                wa.ThemesChanged -= wa_ThemesChanged;
                wa.ThemesChanged += new EventHandler<ThemeChangedArgs>(wa_ThemesChanged);
            }
        }
        /// <summary>
        /// Tears down the popup and drops the application-level theme subscription, so the
        /// application event does not keep reaching a control that has been unloaded.
        /// </summary>
        private void InputComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            UnloadView();
            WPFApplication wa = WPFApplication.Current as WPFApplication;
            if (wa != null)
            {
                wa.ThemesChanged -= wa_ThemesChanged;
            }
        }


        /// <summary>
        /// Closes the list when the owner window changes state, so it does not float over a
        /// minimized or maximized window.
        /// </summary>
        private void Owner_StateChanged(object sender, EventArgs e)
        {
            window.IsOpen = false;
        }

        /// <summary>
        /// A new style can change the resources the popup and grid were built with, so the view is
        /// discarded and rebuilt on next use.
        /// </summary>
        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            base.OnStyleChanged(oldStyle, newStyle);
            UnloadView();
        }
        /// <summary>
        /// Builds the popup and grid and connects them. The grid's DataContext is this control, so
        /// its path bindings read SelfDataSource, SelectedIndex, SelectedItem and the size and
        /// style properties directly. Callers must ensure the control is inside a Window, since
        /// Window.GetWindow(this) is dereferenced here.
        /// </summary>
        private void InitView()
        {
            window = new Popup();
            // The popup has its own visual tree, so the owner window's LayoutTransform is copied
            // to make the list scale the same way as the window.
            window.LayoutTransform = Window.GetWindow(this).LayoutTransform;

            CoreDataGrid = new DataGrid();
            window.AllowsTransparency = true;
            window.Child = CoreDataGrid;

            // int.MinValue is the registered default and means not set, so the DataGrid keeps its
            // own header height.
            if (ColumnHeaderHeight != int.MinValue)
            {
                CoreDataGrid.ColumnHeaderHeight = ColumnHeaderHeight;
            }
            // With StaysOpen false, a click outside the popup closes it without extra code.
            window.StaysOpen = false;
            window.PlacementTarget = this;
            window.Placement = PlacementMode.Bottom;
            // StateChanged and MouseDown on the owner window both close the list; OwnerWindow is
            // stored so UnloadView can remove these same handlers.
            OwnerWindow = Window.GetWindow(this);
            OwnerWindow.StateChanged += new EventHandler(Owner_StateChanged);
            OwnerWindow.MouseDown += new MouseButtonEventHandler(Owner_MouseDown);

            // Keys pressed while focus is inside the popup go through the same OnKeyDown logic as
            // keys typed in the box.
            window.PreviewKeyDown += new KeyEventHandler(window_PreviewKeyDown);
            window.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(window_LostKeyboardFocus);
            window.Opened += new EventHandler(window_Opened);
            window.Closed += new EventHandler(window_Closed);
            if (ContentButton != null)
            {
                ContentButton.IsChecked = this.window.IsOpen;
            }
            CoreDataGrid.DataContext = this;
            CoreDataGrid.IsReadOnly = true;
            CoreDataGrid.Margin = new Thickness(0);
            CoreDataGrid.CanUserAddRows = false;
            CoreDataGrid.CanUserDeleteRows = false;
            CoreDataGrid.CanUserReorderColumns = true;
            CoreDataGrid.CanUserResizeColumns = true;
            CoreDataGrid.CanUserResizeRows = false;
            CoreDataGrid.CanUserSortColumns = true;
            CoreDataGrid.AutoGenerateColumns = false;
            CoreDataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            CoreDataGrid.SelectionMode = DataGridSelectionMode.Single;
            CoreDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            // With no horizontal scrolling, ListWidth bounds the grid, and column widths must fit
            // inside it.
            CoreDataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            CoreDataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            CoreDataGrid.EnableRowVirtualization = true;
            CoreDataGrid.EnableColumnVirtualization = true;

            // Columns are added only now, because the grid does not exist until InitView runs;
            // later changes arrive through DataGridColumns_CollectionChanged.
            foreach (var dgcolumn in this.DataGridColumns)
            {
                CoreDataGrid.Columns.Add(dgcolumn);
            }
            
            
            CoreDataGrid.SetBinding(DataGrid.ItemsSourceProperty, "SelfDataSource");
            // Selector binds SelectedIndex and SelectedItem two-way by default, so keyboard
            // changes to these properties move the grid's highlight, and clicks in the grid update
            // them.
            CoreDataGrid.SetBinding(DataGrid.SelectedIndexProperty, "SelectedIndex");
            CoreDataGrid.SetBinding(DataGrid.SelectedItemProperty, "SelectedItem");
           
            CoreDataGrid.SetBinding(FrameworkElement.WidthProperty, "ListWidth");
            CoreDataGrid.SetBinding(FrameworkElement.MaxHeightProperty, "MaxListHeight");
            CoreDataGrid.SetBinding(FrameworkElement.MinHeightProperty, "MinListHeight");
            CoreDataGrid.SetBinding(FrameworkElement.StyleProperty, "DataGridStyle");

            // Lets a double-click on a row commit it like Enter.
            CoreDataGrid.PreviewMouseDoubleClick += new MouseButtonEventHandler(CoreDataGrid_PreviewMouseDoubleClick);
            // Set last, after every part is wired, because callers test this flag to decide
            // whether window and CoreDataGrid can be used.
            IsInitView = true;
           
        }
        /// <summary>
        /// Reverses InitView and leaves the control able to rebuild on next use. It closes the
        /// popup, detaches every handler attached there, clears bindings and columns, and resets
        /// IsInitView.
        /// </summary>
        private void UnloadView()
        {
            if (window != null)
            {
                window.IsOpen = false;
                // Removal with a new delegate works because delegates compare equal when they
                // share the same target and method.
                OwnerWindow.StateChanged -= new EventHandler(Owner_StateChanged);
                OwnerWindow.MouseDown -= new MouseButtonEventHandler(Owner_MouseDown);
                window.PreviewKeyDown -= new KeyEventHandler(window_PreviewKeyDown);
                window.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(window_LostKeyboardFocus);
                window.Opened -= new EventHandler(window_Opened);
                window.Closed -= new EventHandler(window_Closed);
                window.IsOpen = false;
                window = null;
                OwnerWindow = null;
            }
            if (CoreDataGrid != null)
            {
                BindingOperations.ClearAllBindings(CoreDataGrid);
                CoreDataGrid.PreviewMouseDoubleClick -= new MouseButtonEventHandler(CoreDataGrid_PreviewMouseDoubleClick);
                
                // Clearing the columns detaches the shared DataGridColumn objects from this grid
                // before the next InitView adds them to a new one.
                CoreDataGrid.Columns.Clear();

                CoreDataGrid = null;
            }
            // Reset even when nothing was built, so the next OnTextChanged, button click or key
            // press calls InitView.
            IsInitView = false;
        }

        /// <summary>
        /// A theme change can restyle the popup, so the view is thrown away and rebuilt with the
        /// new resources on next use.
        /// </summary>
        private void wa_ThemesChanged(object sender, ThemeChangedArgs e)
        {
            UnloadView();
        }

        /// <summary>
        /// Runs however the popup closed (Escape, commit, an outside click or lost focus) and
        /// informs the host through PopupClosedCommand, called with a null parameter.
        /// </summary>
        private void window_Closed(object sender, EventArgs e)
        {
            if (PopupClosedCommand != null)
            {
                PopupClosedCommand.Execute(null);
            }
            if (ContentButton != null)
            {
                ContentButton.IsChecked = this.window.IsOpen;
            }
        }

        /// <summary>
        /// Keeps the toggle button showing the list as open, including when it was opened by typing
        /// rather than a click.
        /// </summary>
        private void window_Opened(object sender, EventArgs e)
        {

            if (ContentButton != null)
            {
                ContentButton.IsChecked = this.window.IsOpen;
            }
        }

        /// <summary>
        /// Closes the list only when focus has left both the text box and the popup. Focus moving
        /// between the box and the grid keeps it open.
        /// </summary>
        private void window_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (
                !(this.IsKeyboardFocused)
                && this.window != null
                && window.IsOpen
                && !window.IsKeyboardFocusWithin
                )
            {
                window.IsOpen = false;
            }
        }



        private void Owner_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the list for any mouse press in the owner window whose original source is not
            // this exact control.
            if (!(e.OriginalSource is InputComboBox)
                || (e.OriginalSource as InputComboBox) != this)
            {
                if (window != null)
                {
                    window.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// When focus leaves for somewhere outside the popup, the list closes and LostFocusCommand
        /// may resolve the typed text. A result whose first item is true assigns its second item to
        /// ResultItem, and a null there clears Text. Nothing happens before the popup has first
        /// been built.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (this.window != null && !window.IsKeyboardFocusWithin)
            {
                window.IsOpen = false;
                if (LostFocusCommand != null)
                {
                    var result = LostFocusCommand(this.Text);
                    if (result != null)
                    {
                        if (result.Item1)
                        {
                            this.ResultItem = result.Item2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all grid columns with the current contents of DataGridColumns. Before InitView
        /// it does nothing, because InitView copies the collection itself.
        /// </summary>
        private void DataGridColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CoreDataGrid == null)
            {
                return;
            }
            CoreDataGrid.Columns.Clear();
            if (DataGridColumns != null)
            {
                foreach (var item in DataGridColumns)
                {
                    CoreDataGrid.Columns.Add(item);
                }
            }
        }

        /// <summary>
        /// Reads a public property named exactly by path from the item's runtime type. A dotted
        /// path finds no property and yields null, as does a null item or a null path.
        /// </summary>
        private object GetViewValue(object o, string path)
        {
            if (o != null && path != null)
            {
                var type = o.GetType();
                PropertyInfo p = type.GetProperty(path);
                if (p != null)
                {
                    return p.GetValue(o, null);
                }
                return null;
            }
            return null;
        }




        #region 过滤检索

        /// <summary>
        /// Handles edits typed by the user. Clearing the box to blank or whitespace clears
        /// ResultItem, and every user edit then runs the filter with OperationType.TextChanged.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Text written by OnResultItemChanged is skipped here; resetting the flag means only
            // that one change is skipped.
            if (IsSelfInputTextChanged)
            {
                IsSelfInputTextChanged = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(Text))
            {
                // The self flag sends the null through the update-text branch, so the user's
                // whitespace stays in the box and the popup stays open instead of being closed.
                IsSelfResultItemChanged = true;
                ResultItem = null;
                IsSelfResultItemChanged = false;
            }
            OnTextChanged(OperationType.TextChanged);

        }

        /// <summary>
        /// Runs the filter and refills the list. ItemsFilterCommand receives the text and the
        /// trigger. When it returns false the popup closes; when it is null nothing happens at all.
        /// </summary>
        private void OnTextChanged(OperationType ot)
        {
            // 不在窗体中(未加载或已卸载)时没有可弹出的列表
            if (ViewHelper.IsInDesignMode || Window.GetWindow(this) == null)
            {
                return;
            }
            // Built lazily on the first text change, click or key, once the control is known to be
            // inside a window.
            if (!IsInitView)
            {
                InitView();
            }
            if (ItemsFilterCommand != null)
            {
                // The control does no matching of its own. The list shows every item ItemsSource
                // yields after this callback returns true.
                if (ItemsFilterCommand(this.Text,ot))
                {
                    SelfDataSource.Clear();
                    // Reading ChangedTime starts a new generation, so items still queued from
                    // earlier runs are ignored.
                    long time = ChangedTime;
                    if (ItemsSource != null)
                    {
                        foreach (var o in ItemsSource)
                        {
                            // Adds the first PageLength*2 items at once and queues the rest at
                            // Background priority so a large source does not block input. Example:
                            // with PageLength 10 and 50 items, 20 show at once and 30 follow one
                            // by one. With the default PageLength 0, every item is queued.
                            if (SelfDataSource.Count < PageLength * 2)
                            {
                                SelfDataSource.Add(o);
                            }
                            else
                            {
                                TimedObject<long, object> pendingItem = new TimedObject<long, object>(time, o);
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // A queued item is added only if no newer filter run has
                                    // started and the popup is still open, so closing the list or
                                    // typing again drops the rest of the queue.
                                    if (this.changedtime == pendingItem.Time && window != null && window.IsOpen)
                                    {
                                        this.SelfDataSource.Add(pendingItem.Obj);
                                    }
                                }), DispatcherPriority.Background);
                            }
                        }
                    }
                    // Selects the first row so Enter commits the top match without the arrow keys.
                    // If nothing was added synchronously, the grid has no row to select yet.
                    this.SelectedIndex = 0;

                    if (SelectedItem != null)
                    {
                        CoreDataGrid.ScrollIntoView(SelectedItem);
                    }

                    // Opens the popup only after it has been filled and selected, so it appears
                    // with the current results.
                    window.IsOpen = true;
                }
                else
                {
                    window.IsOpen = false;
                }
            }
        }

        #endregion


        #region 打开弹出窗口
        /// <summary>
        /// Toggles the list. The first click builds the view and filters with
        /// OperationType.ButtonClick. Later clicks close an open list or filter again to reopen it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Focuses the text box first, so that when focus later leaves it, OnLostKeyboardFocus
            // and window_LostKeyboardFocus close the list.
            this.Focus();
            if (!IsInitView)
            {
                InitView();
                OnTextChanged(OperationType.ButtonClick);
            }
            else if (window.IsOpen)
            {
                window.IsOpen = false;
            }
            else
            {
                OnTextChanged(OperationType.ButtonClick);
            }
        }


        #endregion


        #region 键盘操作
        /// <summary>
        /// Walks up from the clicked element to find its DataGridRow. Only a double-click inside a
        /// row commits it; headers and scrollbars are ignored. The first click of the double-click
        /// has already updated SelectedItem through the binding.
        /// </summary>
        void CoreDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;
            while (dep != null)
            {
                if (dep is DataGridRow)
                {
                    break;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }
            // dep is non-null only if a row was found; marking the event handled stops the grid
            // from handling the double-click itself.
            if (dep != null)
            {
                e.Handled = true;
                OnKeyDown(Key.Enter);
            }
        }
        /// <summary>
        /// Every key pressed inside the popup is sent to OnKeyDown and marked handled, so the
        /// grid's own key navigation never runs.
        /// </summary>
        void window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e.Key);
            e.Handled = true;
        }

        /// <summary>
        /// Catches the navigation keys before the TextBox acts on them (Up and Down would otherwise
        /// move the caret) and sends them to the list. All other keys reach the base editing
        /// behaviour.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!e.Handled && (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.PageDown || e.Key == Key.PageUp || e.Key == Key.Enter || e.Key == Key.Escape))
            {
                OnKeyDown(e.Key);
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);


        }
        /// <summary>
        /// 键盘事件
        /// </summary>
        /// <param name="key"></param>
        private void OnKeyDown(Key key)
        {
            // Built first because the Enter branch reads window.IsOpen and the move branches call
            // CoreDataGrid.ScrollIntoView.
            if (!IsInitView)
            {
                InitView();
            }
            // Up moves one row toward the top and stops at row 0. After each move, SelectedItem is
            // scrolled into view.
            if (key == Key.Up)
            {
                if (SelectedIndex >= 1
                    && SelectedIndex < SelfDataSource.Count
                    )
                {
                    SelectedIndex--;
                    if (SelectedItem != null)
                    {
                        CoreDataGrid.ScrollIntoView(SelectedItem);
                    }
                }
            }
            else if (key == Key.Down)
            {
                // Down stops at the last row. Example: with 5 rows, Down moves index 3 to 4, and
                // does nothing at 4.
                if (SelectedIndex >= 0
                    && SelectedIndex < SelfDataSource.Count - 1)
                {
                    SelectedIndex++;
                    if (SelectedItem != null)
                    {
                        CoreDataGrid.ScrollIntoView(SelectedItem);
                    }
                }
            }
            else if (key == Key.PageDown)
            {
                // Page moves step by PageLength rows and do nothing when PageLength is 0.
                if (PageLength > 0)
                {
                    // Example: PageLength 10 and 25 rows; index 3 moves to 13 because 3 < 15,
                    // while index 18 falls to the next branch and jumps to row 24. From index -1
                    // (no selection) the jump lands on row 9.
                    if (SelectedIndex + PageLength >= 0
                    && SelectedIndex < SelfDataSource.Count - PageLength)
                    {
                        SelectedIndex += PageLength;
                        if (SelectedItem != null)
                        {
                            CoreDataGrid.ScrollIntoView(SelectedItem);
                        }
                    }
                    else if (SelectedIndex >= SelfDataSource.Count - PageLength)
                    {
                        SelectedIndex = SelfDataSource.Count - 1;
                        if (SelectedItem != null)
                        {
                            CoreDataGrid.ScrollIntoView(SelectedItem);
                        }
                    }
                }

            }
            else if (key == Key.PageUp)
            {
                if (PageLength > 0)
                {
                    // Example: PageLength 10; index 13 moves to 3, while index 7 goes to row 0 in
                    // the branch below.
                    if (SelectedIndex >= PageLength
                   && SelectedIndex - PageLength < SelfDataSource.Count)
                    {
                        SelectedIndex -= PageLength;
                        if (SelectedItem != null)
                        {
                            CoreDataGrid.ScrollIntoView(SelectedItem);
                        }
                    }
                    else if (SelectedIndex < PageLength)
                    {
                        SelectedIndex = 0;
                        if (SelectedItem != null)
                        {
                            CoreDataGrid.ScrollIntoView(SelectedItem);
                        }
                    }
                }

            }
            else if (key == Key.Enter)
            {
                // With the list closed, Enter asks GetItemCommand to turn the typed text into a
                // result. A null result clears Text, and without a callback nothing is committed.
                if (!window.IsOpen)
                {
                    if (GetItemCommand != null)
                    {
                        ResultItem = GetItemCommand(Text, OperationType.EnterKeyDown);
                    }
                }
                else if (window.IsOpen)
                {
                    // With the list open, Enter commits the highlighted row. The self flag keeps
                    // the popup-close decision here instead of in OnResultItemChanged.
                    IsSelfResultItemChanged = true;
                    ResultItem = SelectedItem;
                    IsSelfResultItemChanged = false;
                    if (window != null)
                    {
                        window.IsOpen = false;
                    }
                }
                // Runs after either Enter branch, whether or not anything was committed.
                if (OnEnterKeyDownAction != null)
                {
                    OnEnterKeyDownAction();
                }
            }
            else if (key == Key.Escape)
            {
                // Escape only closes the list; Text and ResultItem keep their values.
                if (window != null)
                {
                    window.IsOpen = false;
                }
            }
        }


        #endregion


        /// <summary>
        /// 筛选的命令
        /// </summary>
        public Func<string, OperationType, bool> ItemsFilterCommand
        {
            get { return (Func<string, OperationType, bool>)GetValue(ItemsFilterCommandProperty); }
            set { SetValue(ItemsFilterCommandProperty, value); }
        }
        /// <summary>
        /// 特定操作时获取要确定的值
        /// </summary>
        public Func<string, OperationType, object> GetItemCommand
        {
            get { return (Func<string, OperationType, object>)GetValue(GetItemCommandProperty); }
            set { SetValue(GetItemCommandProperty, value); }
        }
        /// <summary>
        /// 失去焦点的命令
        /// </summary>
        public Func<string, Tuple<bool, object>> LostFocusCommand
        {
            get { return (Func<string, Tuple<bool, object>>)GetValue(LostFocusCommandProperty); }
            set { SetValue(LostFocusCommandProperty, value); }
        }
        /// <summary>
        /// 当回车时触发特定动作(做一些你自己的操作)
        /// </summary>
        public Action OnEnterKeyDownAction
        {
            get { return (Action)GetValue(OnEnterKeyDownActionProperty); }
            set { SetValue(OnEnterKeyDownActionProperty, value); }
        }
        /// <summary>
        /// Tells ItemsFilterCommand and GetItemCommand which action called them: typing, the
        /// dropdown button, or Enter while the list is closed.
        /// </summary>
        public enum OperationType
        {

            TextChanged = 1,
            ButtonClick = 2,
            EnterKeyDown = 3

        }
    }
}
