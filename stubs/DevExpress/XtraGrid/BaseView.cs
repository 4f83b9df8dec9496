// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>The look a view paints in; its painter is made for it.</summary>
    public class ViewPaintStyle
    {
    }

    public abstract class BaseViewPainter
    {
        protected BaseViewPainter(BaseView view)
        {
            View = view;
        }

        public BaseView View { get; private set; }

        public abstract void Draw(GraphicsCache cache);
    }

    public class BaseViewInfo
    {
    }

    /// <summary>A view of a GridControl: it lays out, paints and answers hit tests.</summary>
    public abstract class BaseView : Component
    {
        private BaseViewPainter painter;

        protected BaseView()
        {
            PaintStyle = new ViewPaintStyle();
        }

        public GridControl GridControl { get; internal set; }

        public ViewPaintStyle PaintStyle { get; private set; }

        public BaseViewPainter Painter
        {
            get { return painter ?? (painter = CreatePainter()); }
        }

        protected abstract BaseViewPainter CreatePainter();

        protected void ReplacePaint(ViewPaintStyle paintStyle, BaseViewPainter newPainter)
        {
            PaintStyle = paintStyle;
            painter = newPainter;
        }

        public abstract BaseViewInfo GetViewInfo();

        protected internal virtual void Draw(GraphicsCache e)
        {
            Painter.Draw(e);
        }

        protected internal virtual void OnEnter()
        {
        }

        protected void Invalidate()
        {
            if (GridControl != null)
                GridControl.Invalidate();
        }
    }

    /// <summary>A view whose columns show the properties of a list's rows.</summary>
    public abstract class ColumnView : BaseView
    {
        private IList list;
        private PropertyDescriptorCollection properties;
        private int focusedRowHandle = GridControl.InvalidRowHandle;

        protected ColumnView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; private set; }

        public IEnumerable<GridColumn> VisibleColumns
        {
            get
            {
                return Columns.Where(c => c.Visible && c.Fixed == FixedStyle.Left)
                    .Concat(Columns.Where(c => c.Visible && c.Fixed == FixedStyle.None))
                    .Concat(Columns.Where(c => c.Visible && c.Fixed == FixedStyle.Right));
            }
        }

        /// <summary>
        /// Counts the whole list because this stub does no filtering; in DevExpress, DataRowCount
        /// counts only the rows that pass the view's filter.
        /// </summary>
        public int DataRowCount
        {
            get { return list == null ? 0 : list.Count; }
        }

        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set
            {
                int rowHandle = CheckRowHandle(focusedRowHandle, value);
                if (rowHandle == focusedRowHandle)
                    return;
                focusedRowHandle = rowHandle;
                MakeRowVisibleCore(rowHandle, true);
            }
        }

        internal void SetDataSource(IList rows)
        {
            list = rows;
            properties = rows == null ? null : ListBindingHelper.GetListItemProperties(rows);
            if (properties != null && Columns.Count == 0)
            {
                foreach (PropertyDescriptor property in properties)
                {
                    if (property.IsBrowsable)
                        Columns.Add(new GridColumn { FieldName = property.Name, Caption = property.DisplayName });
                }
            }
            RefreshData();
            if (!IsValidRowHandle(focusedRowHandle) && DataRowCount > 0)
                focusedRowHandle = 0;
        }

        /// <summary>Lays the rows out again after the list or a column changed.</summary>
        protected internal virtual void RefreshData()
        {
            Invalidate();
        }

        /// <summary>
        /// Row handles here are plain list indexes, with no sorting, filtering or group rows; in
        /// DevExpress a handle follows the view's sorted order, and group rows get negative
        /// handles.
        /// </summary>
        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < DataRowCount ? list[rowHandle] : null;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            object row = GetRow(rowHandle);
            PropertyDescriptor property = properties == null ? null : properties.Find(column.FieldName, false);
            return row == null || property == null ? null : property.GetValue(row);
        }

        /// <summary>
        /// Only Convert.ToString of the raw value, ignoring any column format, whereas DevExpress
        /// builds display text through the column's editor and display format.
        /// </summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            return Convert.ToString(GetRowCellValue(rowHandle, column));
        }

        public virtual bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < DataRowCount;
        }

        /// <summary>The row handle that focus may move to when asked for newRowHandle.</summary>
        protected virtual int CheckRowHandle(int currentRowHandle, int newRowHandle)
        {
            if (IsValidRowHandle(newRowHandle))
                return newRowHandle;
            if (DataRowCount == 0)
                return GridControl.InvalidRowHandle;
            return newRowHandle < 0 ? 0 : DataRowCount - 1;
        }

        protected virtual void MakeRowVisibleCore(int rowHandle, bool invalidate)
        {
            if (invalidate)
                Invalidate();
        }

        protected internal override void OnEnter()
        {
            if (!IsValidRowHandle(FocusedRowHandle))
                FocusedRowHandle = 0;
        }
    }

    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        public RowObjectCustomDrawEventArgs(GraphicsCache cache, int rowHandle, ObjectPainter painter, ObjectInfoArgs info)
        {
            Cache = cache;
            RowHandle = rowHandle;
            Painter = painter;
            Info = info;
        }

        public GraphicsCache Cache { get; private set; }

        public int RowHandle { get; private set; }

        public ObjectPainter Painter { get; private set; }

        public ObjectInfoArgs Info { get; private set; }

        public Rectangle Bounds
        {
            get { return Info.Bounds; }
        }

        public bool Handled { get; set; }
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);
}
