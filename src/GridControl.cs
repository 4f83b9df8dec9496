/*
 * Extends the DevExpress grid with its own header-corner menu, row numbering and a footer caption.
 * The constructor subscribes to view-repository changes, so each GridView added later gets the
 * indicator, footer and popup-menu handlers. Menu items carry a UserMenuInfo or ColumnMenuInfo in
 * their Tag, and the click handlers read that Tag back to find the target view or column. The
 * corner menu can open the column chooser, toggle the group panel, or export the data to an Excel
 * file picked in a save dialog.
 */
using System;
using System.Linq;
using DevExpress.XtraGrid;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Menu;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using System.Drawing;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;

namespace QuadeRia.Controls
{
    public class GridControl : DevExpress.XtraGrid.GridControl
    {

        /// <summary>
        /// Calling RefreshDataSource after each assignment makes the views redraw from the new
        /// source straight away.
        /// </summary>
        [Bindable(true, BindingDirection.TwoWay)]
        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                base.DataSource = value;

                this.RefreshDataSource();
            }
        }

        public GridControl()
        {
            // Handlers are attached per view as views enter the repository, because the repository
            // is empty when the constructor runs.
            this.ViewRepository.Changed += new CollectionChangeEventHandler(ViewRepository_Changed);
            // These styles turn on double-buffered painting done wholly in WM_PAINT, which reduces
            // flicker on redraw.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
            this.MouseDown += new MouseEventHandler(GridControl_MouseDown);
        }

        /// <summary>
        /// Opens the custom menu on a left click on the column button, the corner cell above the
        /// row indicators. It uses the focused view and casts it to GridView without a check.
        /// </summary>
        void GridControl_MouseDown(object sender, MouseEventArgs e)
        {
            GridControl gridControl = (GridControl)sender;
            GridView gridView = (GridView)gridControl.FocusedView;
            GridHitInfo hi = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));
            if (hi.HitTest == GridHitTest.ColumnButton && e.Button == MouseButtons.Left)
            {
                GridViewColumnMenu menu = CreateGridMenu(gridView);
                {
                    menu.Show(e.Location);
                }
            }
        }

        void ViewRepository_Changed(object sender, CollectionChangeEventArgs e)
        {
            // Only additions are handled, so removing a view does not detach its handlers.
            if (e.Action == CollectionChangeAction.Add)
            {
                GridView view = e.Element as GridView;
                if (view != null)
                {
                    view.CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(gridView_CustomDrawRowIndicator);
                    view.PopupMenuShowing += gridView_ShowGridMenu;
                    view.CustomDrawFooter += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(gridView_CustomDrawFooter);
                }
            }
        }

        void gridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Data rows have handles of 0 or more and are shown 1-based; handle 0 shows "1". Group
            // rows have negative handles and keep the default text.
            if (e.Info.IsRowIndicator)
            {
                if (e.RowHandle >= 0)
                    e.Info.DisplayText = (e.RowHandle + 1).ToString();
            }
        }

        /// <summary>
        /// Paints the default footer first, then draws a bold caption cell over the indicator-width
        /// strip at the footer's left edge.
        /// </summary>
        void gridView_CustomDrawFooter(object sender, DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventArgs e)
        {
            e.Painter.DrawObject(e.Info);

            GridView view = sender as GridView;
            GridViewInfo viewInfo = view.GetViewInfo() as GridViewInfo;
            FooterCellInfoArgs args = new FooterCellInfoArgs(e.Cache);
            args.Appearance.Assign(view.PaintAppearance.FooterPanel);
            // A bold copy of the footer font is built here and disposed after drawing, because
            // this method owns the font it creates.
            args.Appearance.Font = new Font(args.Appearance.Font.FontFamily, args.Appearance.Font.Size,
                args.Appearance.Font.Style | FontStyle.Bold, args.Appearance.Font.Unit, args.Appearance.Font.GdiCharSet,
                args.Appearance.Font.GdiVerticalFont);
            Rectangle bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, view.IndicatorWidth, e.Bounds.Height);
            // Shrinks the cell by 1 pixel on each side so it sits inside the footer border.
            bounds.Inflate(-1, -1);
            args.Bounds = bounds;
            args.DisplayText = "汇总";
            viewInfo.Painter.ElementsPainter.FooterCell.DrawObject(args);
            args.Appearance.Font.Dispose();
            // Setting Handled stops the grid from painting the footer again over what was drawn
            // here.
            e.Handled = true;
        }

        void gridView_ShowGridMenu(object sender, PopupMenuShowingEventArgs e)
        {
            // Swaps in the custom menu for a user menu raised on the column button, where no
            // column is hit.
            if (e.MenuType == GridMenuType.User && e.HitInfo.Column == null && e.HitInfo.HitTest == GridHitTest.ColumnButton)
            {
                GridView view = sender as GridView;
                e.Menu = CreateGridMenu(view);
                return;
            }

            if (e.MenuType == GridMenuType.Column)
            {
                GridViewColumnMenu gridViewColumnMenu = e.Menu as GridViewColumnMenu;
                // Column header menus lose all their items, so right-clicking a header shows no
                // built-in commands.
                if (gridViewColumnMenu.Column != null)
                {
                    gridViewColumnMenu.Items.Clear();
                }
            }
        }

        protected GridViewColumnMenu CreateGridMenu(GridView gridView)
        {

            GridViewColumnMenu gridMenu = new GridViewColumnMenu(gridView);

            gridMenu.Items.Add(CreateUserMenuItem("列选择", gridView, FixedStyle.None));
            // The caption is picked from the group panel state when the menu is built.
            // OnUserMenuClick treats both captions as the same toggle.
            gridMenu.Items.Add(CreateUserMenuItem(gridView.OptionsView.ShowGroupPanel == true ? "停止分组" : "允许分组", gridView, FixedStyle.None));
            gridMenu.Items.Add(CreateUserMenuItem("数据导出", gridView, FixedStyle.None));

            return gridMenu;
        }

        /// <summary>
        /// Dispatches on the item's caption, so the strings here must match those given in
        /// CreateGridMenu.
        /// </summary>
        private void OnUserMenuClick(object sender, EventArgs e)
        {
            DevExpress.Utils.Menu.DXMenuItem menuItem = sender as DevExpress.Utils.Menu.DXMenuItem;

            UserMenuInfo menuInfo = menuItem.Tag as UserMenuInfo;
            if (menuInfo == null || menuInfo.GridView == null)
                return;

            GridView gridView = menuInfo.GridView;
            if (menuItem.Caption == "列选择")
            {
                gridView.ColumnsCustomization();
                // The customization form exists only after ColumnsCustomization has run, so its
                // title is set afterwards.
                gridView.CustomizationForm.Text = "列选择";
            }
            else if (menuItem.Caption == "停止分组" || menuItem.Caption == "允许分组")
            {
                gridView.OptionsView.ShowGroupPanel = !gridView.OptionsView.ShowGroupPanel;
                // Toggling the group panel also clears all grouping. ToList takes a snapshot
                // first, since UnGroup removes columns from GroupedColumns during the loop.
                foreach (var column in gridView.GroupedColumns.Cast<GridColumn>().ToList())
                {
                    column.UnGroup();
                }
            }
            else if (menuItem.Caption == "数据导出")
            {
                SaveAllData();
            }
        }


        /// <summary>
        /// A painting exception is logged and not rethrown, so one failed paint does not end the
        /// app.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
            }
            catch (Exception ex)
            {
                QuadeRia.Common.Helpers.LogHelper.LogErrMsg(ex, "GridControl绘图失败，原因：{0}", ex.Message);
            }
        }

      
        /// <summary>
        /// 计算GridView中的分组个数
        /// </summary>
        public int GetGroupRowCount(GridView view)
        {
            // Group rows have handles -1, -2, and so on. With 3 groups, -1 to -3 are valid, the
            // loop stops at -4, and -(-4)-1 gives 3. With no grouped columns the result is 0.
            if (view.GroupedColumns.Count > 0)
            {
                int rowHandle = -1;
                while (view.IsValidRowHandle(rowHandle))
                {
                    rowHandle--;
                }

                return -rowHandle - 1;
            }

            return 0;
        }

        /// <summary>
        /// This uses the WPF SaveFileDialog, whose ShowDialog returns a nullable bool, so only an
        /// explicit true counts as confirmation.
        /// </summary>
        private void SaveAllData()
        {
            string myfile = System.Environment.CurrentDirectory;
            Microsoft.Win32.SaveFileDialog savedialog = new Microsoft.Win32.SaveFileDialog();
            // With AddExtension set, a name typed without an extension gets ".xls" added.
            savedialog.DefaultExt = "xls";

            savedialog.AddExtension = true;
            savedialog.Filter = "Excel(*.xls;*.xlsx)文件|*.xls;*.xlsx";
            savedialog.OverwritePrompt = true;
            savedialog.FileName = "";
            savedialog.CheckPathExists = true;
            savedialog.Title = "导出为";
            if (savedialog.ShowDialog() == true)
            {
                myfile = savedialog.FileName;
                if (!string.IsNullOrEmpty(myfile))
                {
                    // The format follows the extension, compared in lower case. Any extension
                    // other than .xls or .xlsx exports nothing.
                    string extension = Path.GetExtension(myfile).ToLower();
                    if (extension == ".xls")
                    {
                        this.ExportToXls(myfile);
                    }
                    else if (extension == ".xlsx")
                    {
                        this.ExportToXlsx(myfile);
                    }
                }
            }
        }

        private DevExpress.Utils.Menu.DXMenuCheckItem CreateColCheckItem(string caption, GridColumn column, FixedStyle style, Image image)
        {
            DevExpress.Utils.Menu.DXMenuCheckItem menuItem = new DevExpress.Utils.Menu.DXMenuCheckItem(caption,
                column.Fixed == style, image, new EventHandler(OnColMenuClick));
            menuItem.Tag = new ColumnMenuInfo(column, style);
            return menuItem;
        }

        private DevExpress.Utils.Menu.DXMenuItem CreateColMenuItem(string caption, GridColumn column, FixedStyle style, Image image)
        {
            DevExpress.Utils.Menu.DXMenuItem menuItem = new DevExpress.Utils.Menu.DXMenuItem(caption, new EventHandler(OnColMenuClick), image);
            menuItem.Tag = new ColumnMenuInfo(column, style);
            return menuItem;
        }

        private DevExpress.Utils.Menu.DXMenuCheckItem CreateUserCheckItem(string caption, GridView gridView, FixedStyle style)
        {
            DevExpress.Utils.Menu.DXMenuCheckItem menuItem = new DevExpress.Utils.Menu.DXMenuCheckItem(caption);
            menuItem.Click += new EventHandler(OnUserMenuClick);
            menuItem.Tag = new UserMenuInfo(gridView, style);
            return menuItem;
        }

        private DevExpress.Utils.Menu.DXMenuItem CreateUserMenuItem(string caption, GridView gridView, FixedStyle style)
        {
            DevExpress.Utils.Menu.DXMenuItem menuItem = new DevExpress.Utils.Menu.DXMenuItem(caption, new EventHandler(OnUserMenuClick));
            menuItem.Tag = new UserMenuInfo(gridView, style);
            return menuItem;
        }

        /// <summary>
        /// Pins the column from the Tag to the style saved when the item was created.
        /// </summary>
        private void OnColMenuClick(object sender, EventArgs e)
        {
            DevExpress.Utils.Menu.DXMenuItem menuItem = sender as DevExpress.Utils.Menu.DXMenuItem;
            ColumnMenuInfo menuInfo = menuItem.Tag as ColumnMenuInfo;
            if (menuInfo == null)
                return;

            menuInfo.Column.Fixed = menuInfo.Style;
        }

    }

    /// <summary>
    /// Tag payload for column items: the column to change and the FixedStyle to apply.
    /// </summary>
    class ColumnMenuInfo
    {
        public FixedStyle Style;
        public GridColumn Column;

        public ColumnMenuInfo(GridColumn column, FixedStyle style)
        {
            Column = column;
            Style = style;
        }
    }

    /// <summary>
    /// Tag payload for user items, giving OnUserMenuClick the view to act on.
    /// </summary>
    class UserMenuInfo
    {
        public GridView GridView;
        public FixedStyle Style;

        public UserMenuInfo(GridView gridView, FixedStyle style)
        {
            GridView = gridView;
            Style = style;
        }
    }
}
