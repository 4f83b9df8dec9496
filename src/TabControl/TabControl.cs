/*
 * Extends the DevExpress tab control so tabs can be reordered by dragging their headers. With
 * AllowSortTabByDrag on, a press on a header arms a drag and records a drag box around the press
 * point. A left-button move out of that box hands the selected page to DoDragDrop. OnDragOver
 * accepts an XtraTabPage payload as a move, and OnDragDrop swaps the dragged page with the page
 * under the drop point and selects it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;

namespace QuadeRia.Controls.TabControl
{
    public class TabControl : DevExpress.XtraTab.XtraTabControl
    {
        private Point dragOffset = Point.Empty;

        #region 属性

        /// <summary>
        /// 是否允许通过拖动改变TAB页的顺序
        /// </summary>
        [Category("Properties")]
        [Description("是否允许通过拖动改变TAB页的顺序")]
        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.TwoWay)]
        public bool AllowSortTabByDrag { get; set; }

        #endregion

        #region 拖动实现

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);

            if (drgevent.Data.GetDataPresent(typeof(XtraTabPage)))
            {
                drgevent.Effect = DragDropEffects.Move;
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            XtraTabHitInfo hitInfo = null;
            XtraTabPage targetTabPage = null;
            XtraTabPage draggedTabPage = null;
            XtraTabPage movedTabPage = null;
            XtraTabPage displacedTabPage = null;
            int draggedIndex = 0;
            int targetIndex = 0;

            hitInfo = CalcHitInfo(PointToClient(new Point(drgevent.X, drgevent.Y)));
            // A drop beyond the headers hits no page, so the last page becomes the target.
            if (hitInfo.Page == null) hitInfo.Page = TabPages.Last();
            targetTabPage = hitInfo.Page;
            if (drgevent.Data.GetDataPresent(typeof(XtraTabPage)))
            {
                drgevent.Effect = DragDropEffects.Move;

                draggedTabPage = (XtraTabPage)drgevent.Data.GetData(typeof(XtraTabPage));

                draggedIndex = FindIndex(draggedTabPage);
                targetIndex = FindIndex(targetTabPage);

                // -1 means the dragged page is not in this control's TabPages, as with a page from
                // another tab control; equal indexes mean it was dropped on itself.
                if (draggedIndex != -1 && draggedIndex != targetIndex)
                {
                    movedTabPage = TabPages[draggedIndex];
                    displacedTabPage = TabPages[targetIndex];

                    // Moving the dragged page to the target index and the displaced page to the
                    // old index exchanges the two; e.g. pages A,B,C,D with B dropped on D: B to 3
                    // gives A,C,D,B, then D to 1 gives A,D,C,B.
                    TabPages.Move(targetIndex, movedTabPage);
                    TabPages.Move(draggedIndex, displacedTabPage);

                    SelectedTabPage = movedTabPage;
                }

            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (this.AllowSortTabByDrag)
            {
                var hitInfo = CalcHitInfo(new Point(e.X, e.Y));
                if (hitInfo.Page == null) { this.isDragging = false; return; }

                this.isDragging = true;

                CalcRectDragBox(e.X, e.Y);
            }
            else { this.isDragging = false; }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Requiring the pointer to leave the system drag box keeps a plain click from starting
            // a drag; DoDragDrop returns when the drop ends or is cancelled, and emptying the box
            // makes the next drag wait for a new press.
            if ((e.Button == MouseButtons.Left) && this.isDragging
               && !this.rectDragBoxFromMouseDown.Equals(Rectangle.Empty) && !this.rectDragBoxFromMouseDown.Contains(e.X, e.Y))
            {
                Invalidate();

                DoDragDrop(this.SelectedTabPage, DragDropEffects.Move);
                rectDragBoxFromMouseDown = Rectangle.Empty;

                Invalidate();
            }
        }

        Rectangle rectDragBoxFromMouseDown = new Rectangle();
        bool isDragging = false;
        private void CalcRectDragBox(int x, int y)
        {
            Size sizeDragBox = SystemInformation.DragSize;
            // Centers a SystemInformation.DragSize box on the press point; e.g. a 4x4 size at
            // (100, 20) gives a box at (98, 18).
            rectDragBoxFromMouseDown = new Rectangle(new Point(x - (sizeDragBox.Width / 2), y - (sizeDragBox.Height / 2)), sizeDragBox);
        }

        private int FindIndex(XtraTabPage page)
        {
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (TabPages[i].Equals(page))
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion
    }
}
