// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Drawing
{
    public class GridColumnInfoArgs
    {
        public GridColumnInfoArgs(GridColumn column, Rectangle bounds)
        {
            Column = column;
            Bounds = bounds;
        }

        public GridColumn Column { get; private set; }

        public Rectangle Bounds { get; private set; }
    }

    public class IndicatorObjectInfoArgs : ObjectInfoArgs
    {
        public IndicatorObjectInfoArgs(GraphicsCache cache)
            : base(cache)
        {
        }

        public bool IsRowIndicator { get; set; }

        public string DisplayText { get; set; }
    }

    /// <summary>Draws an indicator cell with its DisplayText.</summary>
    public class IndicatorObjectPainter : ObjectPainter
    {
        protected override string GetDisplayText(ObjectInfoArgs e)
        {
            return ((IndicatorObjectInfoArgs)e).DisplayText;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.Drawing
{
    public class GridElementsPainter
    {
        public GridElementsPainter()
        {
            FooterCell = new FooterCellPainter();
            FooterPanel = new ObjectPainter();
            Indicator = new IndicatorObjectPainter();
        }

        public FooterCellPainter FooterCell { get; private set; }

        public ObjectPainter FooterPanel { get; private set; }

        public IndicatorObjectPainter Indicator { get; private set; }
    }

    public class GridViewDrawArgs
    {
        public GridViewDrawArgs(GraphicsCache cache, GridViewInfo viewInfo)
        {
            Cache = cache;
            ViewInfo = viewInfo;
        }

        public GraphicsCache Cache { get; private set; }

        public Graphics Graphics
        {
            get { return Cache.Graphics; }
        }

        public GridViewInfo ViewInfo { get; private set; }
    }

    /// <summary>Paints a grid view: group panel, headers, rows with their indicator cells, footer.</summary>
    public class GridPainter : BaseViewPainter
    {
        public GridPainter(GridView view)
            : base(view)
        {
            ElementsPainter = new GridElementsPainter();
        }

        public new GridView View
        {
            get { return (GridView)base.View; }
        }

        public GridElementsPainter ElementsPainter { get; private set; }

        public override void Draw(GraphicsCache cache)
        {
            var e = new GridViewDrawArgs(cache, (GridViewInfo)View.GetViewInfo());
            e.Graphics.FillRectangle(SystemBrushes.Window, e.ViewInfo.ViewRects.Client);
            DrawGroupPanel(e);
            DrawColumnHeaders(e);
            DrawRows(e);
            DrawFooter(e);
        }

        protected virtual void DrawRows(GridViewDrawArgs e)
        {
            foreach (GridRowInfo row in e.ViewInfo.RowsInfo)
            {
                DrawIndicator(e, row);
                if (row.RowHandle < 0)
                    DrawGroupRow(e, row);
                else
                    DrawCells(e, row);
            }
        }

        private void DrawGroupPanel(GridViewDrawArgs e)
        {
            Rectangle bounds = e.ViewInfo.ViewRects.GroupPanel;
            if (bounds.IsEmpty)
                return;
            IList<GridColumn> grouped = View.GroupedColumns;
            // With no grouped columns this stub writes its own placeholder text, whereas
            // DevExpress shows a prompt asking the user to drag a column header there to group by
            // it.
            string text = grouped.Count == 0 ? "Group by: (none)" : "Group by: " + string.Join(" > ", grouped.Select(c => c.Caption));
            ObjectPainter.DrawCell(e.Graphics, bounds, text, View.PaintAppearance.GroupPanel, StringAlignment.Near);
        }

        private void DrawColumnHeaders(GridViewDrawArgs e)
        {
            AppearanceObject appearance = View.PaintAppearance.HeaderPanel;
            if (!e.ViewInfo.ViewRects.ColumnButton.IsEmpty)
                ObjectPainter.DrawCell(e.Graphics, e.ViewInfo.ViewRects.ColumnButton, null, appearance, StringAlignment.Center);
            foreach (GridColumnInfoArgs column in e.ViewInfo.ColumnsInfo.Where(c => c.Bounds.Height > 0))
                ObjectPainter.DrawCell(e.Graphics, column.Bounds, column.Column.Caption, appearance, StringAlignment.Center);
        }

        private void DrawIndicator(GridViewDrawArgs e, GridRowInfo row)
        {
            if (row.IndicatorBounds.IsEmpty)
                return;
            var info = new IndicatorObjectInfoArgs(e.Cache) { Bounds = row.IndicatorBounds, IsRowIndicator = true };
            info.Appearance.Assign(View.PaintAppearance.HeaderPanel);
            var args = new RowIndicatorCustomDrawEventArgs(e.Cache, row.RowHandle, ElementsPainter.Indicator, info);
            View.RaiseCustomDrawRowIndicator(args);
            if (!args.Handled)
                ElementsPainter.Indicator.DrawObject(info);
        }

        private void DrawGroupRow(GridViewDrawArgs e, GridRowInfo row)
        {
            GroupRowInfo group = View.GetGroupRow(row.RowHandle);
            int left = row.IndicatorBounds.Right + group.Level * 12;
            var bounds = new Rectangle(left, row.Bounds.Y, row.Bounds.Right - left, row.Bounds.Height);
            ObjectPainter.DrawCell(e.Graphics, bounds, group.Column.Caption + ": " + group.Value, View.PaintAppearance.GroupPanel, StringAlignment.Near);
        }

        private void DrawCells(GridViewDrawArgs e, GridRowInfo row)
        {
            AppearanceObject appearance = row.RowHandle == View.FocusedRowHandle ? View.PaintAppearance.FocusedRow : View.PaintAppearance.Row;
            GridOptionsView options = View.OptionsView;
            foreach (GridColumnInfoArgs column in e.ViewInfo.ColumnsInfo)
            {
                var bounds = new Rectangle(column.Bounds.X, row.Bounds.Y, column.Bounds.Width, row.Bounds.Height);
                using (var back = new SolidBrush(appearance.BackColor))
                using (var fore = new SolidBrush(appearance.ForeColor))
                using (var format = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                {
                    e.Graphics.FillRectangle(back, bounds);
                    e.Graphics.DrawString(View.GetRowCellDisplayText(row.RowHandle, column.Column), appearance.Font, fore, bounds, format);
                }
                if (options.ShowVertLines)
                    e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
                if (options.ShowHorzLines)
                    e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
            }
        }

        /// <summary>
        /// The footer here is only a panel offered to CustomDrawFooter and then drawn empty,
        /// whereas DevExpress also draws each column's summary values in its footer cells.
        /// </summary>
        private void DrawFooter(GridViewDrawArgs e)
        {
            Rectangle bounds = e.ViewInfo.ViewRects.Footer;
            if (bounds.IsEmpty)
                return;
            var info = new ObjectInfoArgs(e.Cache) { Bounds = bounds };
            info.Appearance.Assign(View.PaintAppearance.FooterPanel);
            var args = new RowObjectCustomDrawEventArgs(e.Cache, GridControl.InvalidRowHandle, ElementsPainter.FooterPanel, info);
            View.RaiseCustomDrawFooter(args);
            if (!args.Handled)
                ElementsPainter.FooterPanel.DrawObject(info);
        }
    }
}
