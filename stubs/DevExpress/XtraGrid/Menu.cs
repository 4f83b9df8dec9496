// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>A popup menu of a grid view, shown on its grid control.</summary>
    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(GridView view)
        {
            View = view;
        }

        public GridView View { get; private set; }

        public void Show(Point point)
        {
            ShowPopup(View.GridControl, point);
        }
    }

    /// <summary>The menu of a column header: group by the column, or open the column list.</summary>
    public class GridViewColumnMenu : GridViewMenu
    {
        public GridViewColumnMenu(GridView view)
            : base(view)
        {
        }

        internal GridViewColumnMenu(GridView view, GridColumn column)
            : base(view)
        {
            Column = column;
            Items.Add(new DXMenuItem(column.GroupIndex >= 0 ? "UnGroup" : "Group By This Column",
                delegate { column.GroupIndex = column.GroupIndex >= 0 ? -1 : view.GroupedColumns.Count; }));
            Items.Add(new DXMenuItem("Column Chooser", delegate { view.ColumnsCustomization(); }));
        }

        public GridColumn Column { get; private set; }
    }
}
