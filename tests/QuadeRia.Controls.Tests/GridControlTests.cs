using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Xunit;

namespace QuadeRia.Controls.Tests
{
    public class GridControlTests : IDisposable
    {
        private readonly TestGrid grid = new TestGrid();
        private readonly WPFGridView view = new WPFGridView();
        private readonly WinFormsHost host;

        public GridControlTests()
        {
            grid.MainView = view;
            grid.DataSource = WinFormsHost.Orders();
            host = new WinFormsHost(grid);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private GridViewInfo ViewInfo
        {
            get { return (GridViewInfo)view.GetViewInfo(); }
        }

        private Point ColumnButton
        {
            get
            {
                Rectangle bounds = ViewInfo.ViewRects.ColumnButton;
                return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            }
        }

        private Dictionary<int, string> IndicatorTexts()
        {
            var texts = new Dictionary<int, string>();
            view.CustomDrawRowIndicator += (s, e) => texts[e.RowHandle] = e.Info.DisplayText;
            WinFormsHost.Render(grid).Dispose();
            return texts;
        }

        [Fact]
        public void RowIndicatorNumbersRowsFromOne()
        {
            Dictionary<int, string> texts = IndicatorTexts();

            Assert.Equal(new[] { "1", "2", "3" }, new[] { texts[0], texts[1], texts[2] });
        }

        [Fact]
        public void RowIndicatorLeavesGroupRowsUnnumbered()
        {
            view.Columns["Market"].GroupIndex = 0;

            Dictionary<int, string> texts = IndicatorTexts();

            Assert.Null(texts[-1]);
            Assert.Null(texts[-2]);
            Assert.Equal("3", texts[2]);
        }

        private static int Ink(Bitmap bitmap, Rectangle area)
        {
            int ink = 0;
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.4f)
                        ink++;
            return ink;
        }

        [Fact]
        public void FooterIndicatorCellShowsTotalInBold()
        {
            view.OptionsView.ShowFooter = true;
            bool handled = false;
            view.CustomDrawFooter += (s, e) => handled = e.Handled;

            Rectangle footer = ViewInfo.ViewRects.Footer;
            var cell = new Rectangle(footer.X + 2, footer.Y + 2, view.IndicatorWidth - 4, footer.Height - 4);
            int drawn;
            using (Bitmap bitmap = WinFormsHost.Render(grid))
                drawn = Ink(bitmap, cell);

            int regular;
            using (var bitmap = new Bitmap(grid.Width, grid.Height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                var args = new FooterCellInfoArgs(new GraphicsCache(graphics)) { DisplayText = "汇总" };
                args.Appearance.Assign(view.PaintAppearance.FooterPanel);
                args.Bounds = Rectangle.Inflate(new Rectangle(footer.X, footer.Y, view.IndicatorWidth, footer.Height), -1, -1);
                new FooterCellPainter().DrawObject(args);
                regular = Ink(bitmap, cell);
            }

            Assert.True(handled);
            Assert.True(regular > 0);
            Assert.True(drawn > regular, "bold 汇总 has more ink than regular: " + drawn + " <= " + regular);
        }

        private string[] ShownCaptions()
        {
            ContextMenuStrip menu = WinFormsHost.ShownMenu();
            Assert.NotNull(menu);
            return menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
        }

        private void LeftClickColumnButton()
        {
            Cursor.Position = grid.PointToScreen(ColumnButton);
            grid.Press(MouseButtons.Left, ColumnButton);
        }

        [Fact]
        public void LeftClickOnColumnButtonShowsColumnMenu()
        {
            view.OptionsView.ShowGroupPanel = false;

            LeftClickColumnButton();

            Assert.Equal(new[] { "列选择", "允许分组", "数据导出" }, ShownCaptions());
        }

        [Fact]
        public void LeftClickOnRowShowsNoMenu()
        {
            Rectangle rows = ViewInfo.ViewRects.Rows;
            var point = new Point(rows.X + 100, rows.Y + 5);
            Cursor.Position = grid.PointToScreen(point);

            grid.Press(MouseButtons.Left, point);

            Assert.Null(WinFormsHost.ShownMenu());
        }

        [Fact]
        public void UserMenuAtColumnButtonOffersToStopGroupingWhileGroupPanelShows()
        {
            view.OptionsView.ShowGroupPanel = true;

            grid.Release(MouseButtons.Right, ColumnButton);

            Assert.Equal(new[] { "列选择", "停止分组", "数据导出" }, ShownCaptions());
        }

        [Fact]
        public void ColumnHeaderMenuIsEmptied()
        {
            GridViewMenu menu = null;
            view.PopupMenuShowing += (s, e) => menu = e.Menu;
            Rectangle header = ViewInfo.ColumnsInfo[0].Bounds;

            grid.Release(MouseButtons.Right, new Point(header.X + 10, header.Y + 5));

            Assert.NotNull(menu);
            Assert.Empty(menu.Items);
            Assert.Null(WinFormsHost.ShownMenu());
        }

        private void ClickMenuItem(string caption)
        {
            LeftClickColumnButton();
            WinFormsHost.ShownMenu().Items.Cast<ToolStripItem>().Single(i => i.Text == caption).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void ColumnChoiceOpensCustomizationWindow()
        {
            ClickMenuItem("列选择");

            Assert.NotNull(view.CustomizationForm);
            Assert.True(view.CustomizationForm.Visible);
            Assert.Equal("列选择", view.CustomizationForm.Text);
        }

        [Fact]
        public void GroupingItemTogglesGroupPanelAndUngroups()
        {
            view.OptionsView.ShowGroupPanel = true;
            view.Columns["Market"].GroupIndex = 0;

            ClickMenuItem("停止分组");

            Assert.False(view.OptionsView.ShowGroupPanel);
            Assert.Empty(view.GroupedColumns);
            Assert.Equal(3, view.RowCount);

            ClickMenuItem("允许分组");

            Assert.True(view.OptionsView.ShowGroupPanel);
        }

        [Fact]
        public void GetGroupRowCountCountsGroupRowsOfEveryLevel()
        {
            view.Columns["Market"].GroupIndex = 0;
            Assert.Equal(2, grid.GetGroupRowCount(view));

            view.Columns["Code"].GroupIndex = 1;
            Assert.Equal(5, grid.GetGroupRowCount(view));
        }

        [Fact]
        public void GetGroupRowCountIsZeroWithoutGrouping()
        {
            Assert.Equal(0, grid.GetGroupRowCount(view));
        }

        public class BrokenRow
        {
            public string Name
            {
                get { throw new InvalidOperationException("broken row"); }
            }
        }

        [Fact]
        public void PaintFailureIsLoggedAndDoesNotEscape()
        {
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                var brokenGrid = new GridControl { Size = new Size(300, 200), MainView = new WPFGridView() };
                brokenGrid.DataSource = new List<BrokenRow> { new BrokenRow() };

                WinFormsHost.Render(brokenGrid).Dispose();
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("GridControl绘图失败，原因：", log.ToString());
            Assert.Contains("broken row", log.ToString());
        }

        [Fact]
        public void SettingDataSourceRefreshesRows()
        {
            var orders = (List<Order>)grid.DataSource;
            orders.Add(new Order { Code = "000858", Market = "SZ" });

            grid.DataSource = orders;

            Assert.Equal(4, view.RowCount);
        }
    }
}
