// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.Drawing;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest
    {
        None,
        ColumnButton,
        Column,
        GroupPanel,
        RowIndicator,
        RowCell,
        GroupRow,
        EmptyRow,
        Footer
    }

    public class GridHitInfo
    {
        public GridHitInfo()
        {
            RowHandle = GridControl.InvalidRowHandle;
        }

        public GridHitTest HitTest { get; set; }

        public GridColumn Column { get; set; }

        public int RowHandle { get; set; }
    }

    /// <summary>The areas of a grid view, in the grid control's client coordinates.</summary>
    public class GridViewRects
    {
        public Rectangle Client { get; internal set; }

        public Rectangle GroupPanel { get; internal set; }

        public Rectangle ColumnButton { get; internal set; }

        public Rectangle Rows { get; internal set; }

        /// <summary>The area below the last row.</summary>
        public Rectangle EmptyRows { get; internal set; }

        public Rectangle Footer { get; internal set; }

        public Rectangle FixedLeft { get; internal set; }

        public Rectangle FixedRight { get; internal set; }

        public int DataRectRight { get; internal set; }
    }

    internal class GridRowInfo
    {
        public GridRowInfo(int rowHandle, Rectangle bounds, Rectangle indicatorBounds)
        {
            RowHandle = rowHandle;
            Bounds = bounds;
            IndicatorBounds = indicatorBounds;
        }

        public int RowHandle { get; private set; }

        public Rectangle Bounds { get; private set; }

        public Rectangle IndicatorBounds { get; private set; }
    }

    /// <summary>Lays a grid view out: where its panels, headers and rows stand.</summary>
    public class GridViewInfo : BaseViewInfo
    {
        /// <summary>
        /// The heights of the panel, headers, rows and footer are fixed pixel constants here,
        /// whereas DevExpress works them out from the fonts of the view's appearances unless they
        /// are set.
        /// </summary>
        internal const int GroupPanelHeight = 28;
        internal const int HeaderHeight = 22;
        internal const int RowHeight = 20;
        internal const int FooterHeight = 24;

        public GridViewInfo(GridView view)
        {
            View = view;
            ViewRects = new GridViewRects();
            ColumnsInfo = new List<GridColumnInfoArgs>();
            RowsInfo = new List<GridRowInfo>();
        }

        public GridView View { get; private set; }

        public GridPainter Painter
        {
            get { return (GridPainter)View.Painter; }
        }

        public GridViewRects ViewRects { get; private set; }

        public List<GridColumnInfoArgs> ColumnsInfo { get; private set; }

        internal List<GridRowInfo> RowsInfo { get; private set; }

        public int MinRowHeight
        {
            get { return RowHeight; }
        }

        /// <summary>Number of whole rows the rows area holds.</summary>
        internal int RowCapacity { get; private set; }

        internal void Calc(Rectangle client)
        {
            GridOptionsView options = View.OptionsView;
            GridViewRects rects = ViewRects;
            ColumnsInfo.Clear();
            RowsInfo.Clear();
            rects.Client = client;

            int top = client.Top;
            rects.GroupPanel = options.ShowGroupPanel ? new Rectangle(client.Left, top, client.Width, GroupPanelHeight) : Rectangle.Empty;
            top += rects.GroupPanel.Height;

            int indicatorWidth = options.ShowIndicator ? View.IndicatorWidth : 0;
            int headerHeight = options.ShowColumnHeaders ? HeaderHeight : 0;
            int footerHeight = options.ShowFooter ? FooterHeight : 0;
            rects.ColumnButton = headerHeight > 0 && indicatorWidth > 0 ? new Rectangle(client.Left, top, indicatorWidth, headerHeight) : Rectangle.Empty;

            List<GridColumn> columns = View.VisibleColumns.ToList();
            int left = client.Left + indicatorWidth;
            int x = left;
            for (int i = 0; i < columns.Count; i++)
            {
                int width = options.ColumnAutoWidth ? (client.Right - left) / columns.Count : columns[i].Width;
                if (options.ColumnAutoWidth && i == columns.Count - 1)
                    width = client.Right - x;
                ColumnsInfo.Add(new GridColumnInfoArgs(columns[i], new Rectangle(x, top, width, headerHeight)));
                x += width;
            }
            rects.DataRectRight = Math.Min(x, client.Right);
            // Fixed columns are only measured where they already stand in the column order,
            // whereas DevExpress moves left-fixed and right-fixed columns to the edges and keeps
            // them in place during horizontal scrolling.
            rects.FixedLeft = FixedArea(client, FixedStyle.Left);
            rects.FixedRight = FixedArea(client, FixedStyle.Right);
            top += headerHeight;

            rects.Rows = new Rectangle(client.Left, top, client.Width, Math.Max(0, client.Bottom - footerHeight - top));
            rects.Footer = footerHeight > 0 ? new Rectangle(client.Left, client.Bottom - footerHeight, client.Width, footerHeight) : Rectangle.Empty;
            RowCapacity = rects.Rows.Height / RowHeight;

            int y = top;
            for (int index = View.TopRowIndex; index < View.RowCount && y < rects.Rows.Bottom; index++)
            {
                RowsInfo.Add(new GridRowInfo(View.GetVisibleRowHandle(index),
                    new Rectangle(client.Left, y, client.Width, RowHeight),
                    indicatorWidth > 0 ? new Rectangle(client.Left, y, indicatorWidth, RowHeight) : Rectangle.Empty));
                y += RowHeight;
            }
            rects.EmptyRows = y < rects.Rows.Bottom ? new Rectangle(client.Left, y, client.Width, rects.Rows.Bottom - y) : Rectangle.Empty;
        }

        private Rectangle FixedArea(Rectangle client, FixedStyle style)
        {
            Rectangle area = Rectangle.Empty;
            foreach (GridColumnInfoArgs column in ColumnsInfo.Where(c => c.Column.Fixed == style))
            {
                var bounds = new Rectangle(column.Bounds.X, client.Top, column.Bounds.Width, client.Height);
                area = area.IsEmpty ? bounds : Rectangle.Union(area, bounds);
            }
            return area;
        }

        internal GridHitInfo CalcHitInfo(Point point)
        {
            var hitInfo = new GridHitInfo();
            if (ViewRects.ColumnButton.Contains(point))
            {
                hitInfo.HitTest = GridHitTest.ColumnButton;
                return hitInfo;
            }
            if (ViewRects.GroupPanel.Contains(point))
            {
                hitInfo.HitTest = GridHitTest.GroupPanel;
                return hitInfo;
            }
            if (ViewRects.Footer.Contains(point))
            {
                hitInfo.HitTest = GridHitTest.Footer;
                return hitInfo;
            }
            GridColumnInfoArgs column = ColumnsInfo.FirstOrDefault(c => c.Bounds.Left <= point.X && point.X < c.Bounds.Right);
            if (column != null && column.Bounds.Contains(point))
            {
                hitInfo.HitTest = GridHitTest.Column;
                hitInfo.Column = column.Column;
                return hitInfo;
            }
            GridRowInfo row = RowsInfo.FirstOrDefault(r => r.Bounds.Contains(point));
            if (row != null)
            {
                hitInfo.RowHandle = row.RowHandle;
                if (row.IndicatorBounds.Contains(point))
                {
                    hitInfo.HitTest = GridHitTest.RowIndicator;
                }
                else if (row.RowHandle < 0)
                {
                    hitInfo.HitTest = GridHitTest.GroupRow;
                }
                else
                {
                    hitInfo.HitTest = GridHitTest.RowCell;
                    hitInfo.Column = column == null ? null : column.Column;
                }
            }
            else if (ViewRects.EmptyRows.Contains(point))
            {
                hitInfo.HitTest = GridHitTest.EmptyRow;
            }
            return hitInfo;
        }
    }
}
