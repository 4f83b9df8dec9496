// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMenuType
    {
        User,
        Column,
        Row
    }

    public class GridViewAppearances
    {
        public GridViewAppearances()
        {
            HeaderPanel = new AppearanceObject(SystemColors.Control, SystemColors.ControlText);
            Row = new AppearanceObject();
            FocusedRow = new AppearanceObject(SystemColors.Highlight, SystemColors.HighlightText);
            GroupPanel = new AppearanceObject(SystemColors.ControlLight, SystemColors.ControlText);
            FooterPanel = new AppearanceObject(SystemColors.Control, SystemColors.ControlText);
        }

        public AppearanceObject HeaderPanel { get; private set; }

        public AppearanceObject Row { get; private set; }

        public AppearanceObject FocusedRow { get; private set; }

        public AppearanceObject GroupPanel { get; private set; }

        public AppearanceObject FooterPanel { get; private set; }
    }

    /// <summary>A row that heads the data rows sharing one value of a grouped column.</summary>
    internal class GroupRowInfo
    {
        public GroupRowInfo(int level, GridColumn column, string value)
        {
            Level = level;
            Column = column;
            Value = value;
        }

        public int Level { get; private set; }

        public GridColumn Column { get; private set; }

        public string Value { get; private set; }
    }

    /// <summary>A table of rows: headers, an indicator column, group rows and a footer.</summary>
    public class GridView : ColumnView
    {
        private readonly List<int> visibleRows = new List<int>();
        private readonly List<GroupRowInfo> groupRows = new List<GroupRowInfo>();
        private readonly GridViewInfo viewInfo;

        public GridView()
        {
            OptionsView = CreateOptionsView();
            OptionsCustomization = CreateOptionsCustomization();
            OptionsBehavior = new GridOptionsBehavior();
            OptionsDetail = new GridOptionsDetail();
            PaintAppearance = new GridViewAppearances();
            // This stub fixes the indicator at 40 pixels, whereas DevExpress sets IndicatorWidth
            // to -1 by default and works out the width itself.
            IndicatorWidth = 40;
            viewInfo = new GridViewInfo(this);
        }

        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;

        public event RowObjectCustomDrawEventHandler CustomDrawFooter;

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public GridOptionsView OptionsView { get; private set; }

        public GridOptionsBehavior OptionsBehavior { get; private set; }

        public GridOptionsCustomization OptionsCustomization { get; private set; }

        public GridOptionsDetail OptionsDetail { get; private set; }

        public GridViewAppearances PaintAppearance { get; private set; }

        public int IndicatorWidth { get; set; }

        /// <summary>Index among the shown rows of the row drawn at the top.</summary>
        public int TopRowIndex { get; set; }

        /// <summary>Number of rows shown, group rows included.</summary>
        public int RowCount
        {
            get { return visibleRows.Count; }
        }

        public IList<GridColumn> GroupedColumns
        {
            get { return Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList().AsReadOnly(); }
        }

        public CustomizationForm CustomizationForm { get; private set; }

        protected virtual GridOptionsView CreateOptionsView()
        {
            return new GridOptionsView();
        }

        protected virtual GridOptionsCustomization CreateOptionsCustomization()
        {
            return new GridOptionsCustomization();
        }

        protected override BaseViewPainter CreatePainter()
        {
            return new GridPainter(this);
        }

        public override BaseViewInfo GetViewInfo()
        {
            viewInfo.Calc(GridControl == null ? Rectangle.Empty : GridControl.ClientRectangle);
            return viewInfo;
        }

        public GridHitInfo CalcHitInfo(Point point)
        {
            return ((GridViewInfo)GetViewInfo()).CalcHitInfo(point);
        }

        /// <summary>Opens the window that lists the columns and shows or hides them.</summary>
        public void ColumnsCustomization()
        {
            if (CustomizationForm == null)
            {
                CustomizationForm = new CustomizationForm(this);
                CustomizationForm.FormClosed += delegate { CustomizationForm = null; };
            }
            CustomizationForm.Owner = GridControl == null ? null : GridControl.FindForm();
            CustomizationForm.Show();
        }

        /// <summary>Group rows have the handles -1..-k, data rows 0..n-1.</summary>
        public override bool IsValidRowHandle(int rowHandle)
        {
            if (rowHandle < 0)
                return rowHandle >= -groupRows.Count;
            return base.IsValidRowHandle(rowHandle);
        }

        protected internal override void RefreshData()
        {
            visibleRows.Clear();
            groupRows.Clear();
            IList<GridColumn> grouped = GroupedColumns;
            IEnumerable<int> rows = Enumerable.Range(0, DataRowCount);
            if (grouped.Count > 0)
            {
                // Rows are ordered by the display text of each grouped column, so numbers and
                // dates sort as strings; DevExpress sorts groups by the cell values by default.
                IOrderedEnumerable<int> ordered = rows.OrderBy(r => GetRowCellDisplayText(r, grouped[0]));
                foreach (GridColumn column in grouped.Skip(1))
                    ordered = ordered.ThenBy(r => GetRowCellDisplayText(r, column));
                rows = ordered;
            }
            string[] previous = null;
            foreach (int row in rows)
            {
                string[] keys = grouped.Select(c => GetRowCellDisplayText(row, c)).ToArray();
                int level = 0;
                while (previous != null && level < keys.Length && keys[level] == previous[level])
                    level++;
                for (; level < keys.Length; level++)
                {
                    groupRows.Add(new GroupRowInfo(level, grouped[level], keys[level]));
                    visibleRows.Add(-groupRows.Count);
                }
                // Each data row is added right after its group rows, so every group is always
                // expanded here, whereas DevExpress shows new group rows collapsed until the user
                // or code expands them.
                visibleRows.Add(row);
                previous = keys;
            }
            if (TopRowIndex >= visibleRows.Count)
                TopRowIndex = 0;
            base.RefreshData();
        }

        protected override void MakeRowVisibleCore(int rowHandle, bool invalidate)
        {
            int index = visibleRows.IndexOf(rowHandle);
            int capacity = Math.Max(1, ((GridViewInfo)GetViewInfo()).RowCapacity);
            if (index < TopRowIndex)
                TopRowIndex = index;
            else if (index >= TopRowIndex + capacity)
                TopRowIndex = index - capacity + 1;
            base.MakeRowVisibleCore(rowHandle, invalidate);
        }

        internal int GetVisibleRowHandle(int index)
        {
            return visibleRows[index];
        }

        internal GroupRowInfo GetGroupRow(int rowHandle)
        {
            return groupRows[-rowHandle - 1];
        }

        internal void RaiseCustomDrawRowIndicator(RowIndicatorCustomDrawEventArgs e)
        {
            if (CustomDrawRowIndicator != null)
                CustomDrawRowIndicator(this, e);
        }

        internal void RaiseCustomDrawFooter(RowObjectCustomDrawEventArgs e)
        {
            if (CustomDrawFooter != null)
                CustomDrawFooter(this, e);
        }

        /// <summary>Right click: the column button gives the user menu, a header its column menu.</summary>
        internal void ShowPopupMenu(Point point)
        {
            GridHitInfo hitInfo = CalcHitInfo(point);
            GridMenuType menuType = GridMenuType.User;
            GridViewMenu menu = null;
            // Only a column header gets a built-in menu in this stub, whereas DevExpress also
            // builds its own menus for the group panel and the footer; here those areas give the
            // User type with no menu.
            if (hitInfo.HitTest == GridHitTest.Column)
            {
                menuType = GridMenuType.Column;
                menu = new GridViewColumnMenu(this, hitInfo.Column);
            }
            else if (hitInfo.HitTest == GridHitTest.RowCell || hitInfo.HitTest == GridHitTest.RowIndicator || hitInfo.HitTest == GridHitTest.GroupRow)
            {
                menuType = GridMenuType.Row;
            }
            var e = new PopupMenuShowingEventArgs(menuType, menu, point, hitInfo);
            if (PopupMenuShowing != null)
                PopupMenuShowing(this, e);
            if (e.Menu != null && e.Menu.Items.Count > 0)
                e.Menu.Show(point);
        }
    }

    public class RowIndicatorCustomDrawEventArgs : RowObjectCustomDrawEventArgs
    {
        public RowIndicatorCustomDrawEventArgs(Utils.Drawing.GraphicsCache cache, int rowHandle, Utils.Drawing.ObjectPainter painter, IndicatorObjectInfoArgs info)
            : base(cache, rowHandle, painter, info)
        {
        }

        public new IndicatorObjectInfoArgs Info
        {
            get { return (IndicatorObjectInfoArgs)base.Info; }
        }
    }

    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridMenuType menuType, GridViewMenu menu, Point point, GridHitInfo hitInfo)
        {
            MenuType = menuType;
            Menu = menu;
            Point = point;
            HitInfo = hitInfo;
        }

        public GridMenuType MenuType { get; private set; }

        public GridViewMenu Menu { get; set; }

        public Point Point { get; private set; }

        public GridHitInfo HitInfo { get; private set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>The window that lists a view's columns; a check shows or hides a column.</summary>
    public class CustomizationForm : Form
    {
        public CustomizationForm(GridView view)
        {
            Text = "Customization";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            Size = new Size(200, 280);
            // Columns are shown or hidden by ticking them in a checked list, whereas the
            // DevExpress customization form lists only the hidden columns, which the user drags
            // back onto the column headers.
            var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            foreach (GridColumn column in view.Columns)
                list.Items.Add(column.Caption, column.Visible);
            list.ItemCheck += (sender, e) => view.Columns[e.Index].Visible = e.NewValue == CheckState.Checked;
            Controls.Add(list);
        }
    }
}
