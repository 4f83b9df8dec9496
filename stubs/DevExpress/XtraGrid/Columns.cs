// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle
    {
        None,
        Left,
        Right
    }

    /// <summary>One column of a view, bound to the rows' property FieldName.</summary>
    public class GridColumn
    {
        private int groupIndex = -1;
        private bool visible = true;
        private FixedStyle fixedStyle;

        public GridColumn()
        {
            Width = 100;
        }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public int Width { get; set; }

        public ColumnView View { get; internal set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public FixedStyle Fixed
        {
            get { return fixedStyle; }
            set { fixedStyle = value; Changed(); }
        }

        /// <summary>The column's place among the grouped columns, -1 when it does not group.</summary>
        public int GroupIndex
        {
            get { return groupIndex; }
            set { groupIndex = value; Changed(); }
        }

        public void UnGroup()
        {
            GroupIndex = -1;
        }

        private void Changed()
        {
            if (View != null)
                View.RefreshData();
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly ColumnView view;

        public GridColumnCollection(ColumnView view)
        {
            this.view = view;
        }

        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            base.InsertItem(index, item);
        }
    }
}
