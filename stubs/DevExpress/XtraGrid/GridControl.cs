// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>The views a grid holds; Changed tells of each one added or removed.</summary>
    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public event CollectionChangeEventHandler Changed;

        protected override void InsertItem(int index, BaseView item)
        {
            base.InsertItem(index, item);
            OnChanged(CollectionChangeAction.Add, item);
        }

        protected override void RemoveItem(int index)
        {
            BaseView item = this[index];
            base.RemoveItem(index);
            OnChanged(CollectionChangeAction.Remove, item);
        }

        private void OnChanged(CollectionChangeAction action, BaseView view)
        {
            if (Changed != null)
                Changed(this, new CollectionChangeEventArgs(action, view));
        }
    }

    /// <summary>A grid that shows the rows of DataSource through its MainView.</summary>
    public class GridControl : Control
    {
        public const int InvalidRowHandle = int.MinValue;

        private object dataSource;
        private BaseView mainView;

        public GridControl()
        {
            ViewRepository = new ViewRepositoryCollection();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public ViewRepositoryCollection ViewRepository { get; private set; }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (value != null && !ViewRepository.Contains(value))
                {
                    value.GridControl = this;
                    ViewRepository.Add(value);
                }
                mainView = value;
                RefreshDataSource();
            }
        }

        public BaseView FocusedView
        {
            // FocusedView here is always the main view; in DevExpress it is the view that
            // currently has focus, which can be a detail view opened under a master row.
            get { return mainView; }
        }

        public virtual object DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource == value)
                    return;
                dataSource = value;
                RefreshDataSource();
            }
        }

        /// <summary>Reads DataSource again into the main view.</summary>
        public void RefreshDataSource()
        {
            var view = mainView as ColumnView;
            if (view != null)
                view.SetDataSource(ListBindingHelper.GetList(dataSource) as IList);
            Invalidate();
        }

        /// <summary>Writes the visible columns' captions and every row's values as tab-separated text.</summary>
        public void ExportToXls(string filePath)
        {
            // ExportToXls here writes plain tab-separated UTF-8 text under whatever file name is
            // given, whereas DevExpress writes a binary Excel workbook in the XLS format.
            var view = (ColumnView)mainView;
            var text = new StringBuilder();
            var columns = view.VisibleColumns.ToList();
            text.AppendLine(string.Join("\t", columns.Select(c => c.Caption)));
            for (int row = 0; row < view.DataRowCount; row++)
            {
                text.AppendLine(string.Join("\t", columns.Select(c => view.GetRowCellDisplayText(row, c))));
            }
            File.WriteAllText(filePath, text.ToString(), Encoding.UTF8);
        }

        /// <summary>Writes the visible columns' captions and every row's values as an xlsx workbook.</summary>
        public void ExportToXlsx(string filePath)
        {
            var view = (ColumnView)mainView;
            var columns = view.VisibleColumns.ToList();
            var rows = Enumerable.Range(0, view.DataRowCount)
                .Select(row => columns.ToDictionary(c => c.Caption, c => (object)view.GetRowCellDisplayText(row, c)));
            MiniExcelLibs.MiniExcel.SaveAs(filePath, rows, overwriteFile: true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mainView != null)
                mainView.Draw(new GraphicsCache(e.Graphics));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            var view = mainView as GridView;
            if (view != null && e.Button == MouseButtons.Left)
            {
                int rowHandle = view.CalcHitInfo(e.Location).RowHandle;
                if (view.IsValidRowHandle(rowHandle))
                    view.FocusedRowHandle = rowHandle;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var view = mainView as GridView;
            if (view != null && e.Button == MouseButtons.Right)
                view.ShowPopupMenu(e.Location);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            var view = mainView as GridView;
            if (view != null)
                view.TopRowIndex = System.Math.Max(0, System.Math.Min(view.RowCount - 1, view.TopRowIndex - e.Delta / 120));
            Invalidate();
        }

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            if (mainView != null)
                mainView.OnEnter();
        }
    }
}
