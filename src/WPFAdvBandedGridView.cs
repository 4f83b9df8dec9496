/*
 * Extends the DevExpress advanced banded grid view so that the blank space below the last data row
 * is painted with grid lines, much like a run of empty rows. Draw installs a
 * BandedGridEmptyRowPainter the first time it finds a paint style, and puts it back whenever
 * another painter has taken its place. That painter draws the normal rows and then adds vertical
 * and horizontal lines across the empty-rows rectangle. The overrides for entering the view,
 * making a row visible and checking a new row handle each treat the invalid row handle as a
 * special case. The option properties hide the base ones: assigning one copies the listed settings
 * into the view's existing options object.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.Drawing;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;

namespace QuadeRia.Controls
{
    public class WPFAdvBandedGridView : AdvBandedGridView
    {
        /// <summary>
        /// Painter that adds lines over the empty area, using the EmptyRows, FixedLeft, FixedRight
        /// and DataRectRight values in the view info's ViewRects.
        /// </summary>
        public class BandedGridEmptyRowPainter : BandedGridPainter
        {
            public BandedGridEmptyRowPainter(BandedGridView view)
                : base(view)
            {
            }

            /// <summary>
            /// The base draws the rows first, and the empty-area lines are added afterwards in the
            /// same pass.
            /// </summary>
            protected override void DrawRows(GridViewDrawArgs e)
            {
                base.DrawRows(e);
                DrawEmptyAreaLines(e);
            }

            /// <summary>
            /// Returns at once when the EmptyRows rectangle is empty, which means there is no space
            /// left below the rows. Otherwise it draws the vertical lines first, then the
            /// horizontal lines, and each set depends on its own ShowVertLines or ShowHorzLines
            /// flag.
            /// </summary>
            protected virtual void DrawEmptyAreaLines(GridViewDrawArgs e)
            {
                var viewRects = e.ViewInfo.ViewRects;
                var emptyRows = viewRects.EmptyRows;
                if (emptyRows.IsEmpty)
                    return;
                // System pens are shared objects that must not be disposed, so this pen is used
                // without a using block.
                var pen = System.Drawing.SystemPens.ControlDark;
                //draw vertlines
                if (View.OptionsView.ShowVertLines)
                {
                    // Each column info contributes at most one vertical line, at its right edge,
                    // running through the empty area.
                    foreach (GridColumnInfoArgs columnInfo in e.ViewInfo.ColumnsInfo)
                    {
                        // Rectangle.Right lies one pixel past the column, so Right - 1 is its last
                        // pixel. For example, a column at Left 0 with Width 100 has Right 100, and
                        // its line goes at x 99.
                        int right = columnInfo.Bounds.Right - 1;
                        // Only scrolling columns and entries without a column are checked against
                        // the fixed areas. Lines for fixed columns are always drawn.
                        if (columnInfo.Column == null || columnInfo.Column.Fixed == DevExpress.XtraGrid.Columns.FixedStyle.None)
                        {
                            // A scrolled column whose edge lies under the left fixed area would
                            // put a line through the fixed columns, so it is skipped. For example,
                            // with FixedLeft.Right at 150, an edge at 120 is skipped.
                            if (!viewRects.FixedLeft.IsEmpty &&
                                right <= viewRects.FixedLeft.Right)
                                continue;
                            // The right fixed area gets a 3-pixel margin. With FixedRight.Left at
                            // 400, edges at 397 or beyond are skipped, and an edge at 396 is
                            // drawn.
                            if (!viewRects.FixedRight.IsEmpty &&
                                right >= viewRects.FixedRight.Left - 3)
                                continue;
                        }
                        e.Graphics.DrawLine(pen, right, emptyRows.Top, right, emptyRows.Bottom);
                    }
                    // The border next to the right fixed area is drawn here at FixedRight.Left -
                    // 1, because column edges close to it were skipped above.
                    if (!viewRects.FixedRight.IsEmpty)
                        e.Graphics.DrawLine(pen, viewRects.FixedRight.Left - 1, emptyRows.Top, viewRects.FixedRight.Left - 1, emptyRows.Bottom);
                }
                //draw horzlines
                {
                    if (View.OptionsView.ShowHorzLines)
                    {
                        int rowHeight = e.ViewInfo.MinRowHeight;
                        // The first line is placed one row height below the top, because the top
                        // edge adjoins the last real row. For example, with Top 200, a row height
                        // of 20 and Bottom 270, lines go at 220, 240 and 260; the next one, 280,
                        // is not below 270, so the loop stops.
                        int topY = emptyRows.Top + rowHeight;
                        while (topY < emptyRows.Bottom)
                        {
                            // Each line runs from the empty area's left edge to DataRectRight - 1,
                            // the last pixel of the data area.
                            e.Graphics.DrawLine(pen, emptyRows.Left, topY, viewRects.DataRectRight - 1, topY);
                            topY += rowHeight;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base enter logic runs only when a row is focused. With the invalid handle focused,
        /// entering the view does nothing here.
        /// </summary>
        protected override void OnEnter()
        {
            if (FocusedRowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
            { 
                base.OnEnter();
            }
        }
        /// <summary>
        /// A request to show the invalid handle is turned into a request for row handle 0, so the
        /// base only ever gets a real handle.
        /// </summary>
        protected override void MakeRowVisibleCore(int rowHandle, bool invalidate)
        {
            if (rowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
            {
                base.MakeRowVisibleCore(rowHandle, invalidate);
            }
            else
            {
                base.MakeRowVisibleCore(0, invalidate);
            }
        }

        /// <summary>
        /// Cached painter, created once by Draw and compared by reference with the current Painter
        /// to tell whether it is still installed.
        /// </summary>
        private BandedGridEmptyRowPainter EmptyRowPainter;

        /// <summary>
        /// The getter returns the view's own options object. The setter ignores null; otherwise it
        /// copies each listed setting from the given object into the existing one instead of
        /// replacing it, and settings not listed keep their current values. Because the property is
        /// declared with new, code that holds the view as its base type uses the base property
        /// instead.
        /// </summary>
        public new AdvBandedGridOptionsView OptionsView
        {
            get { return base.OptionsView; }
            set
            {
                if (value != null)
                {
                    base.OptionsView.ColumnAutoWidth = value.ColumnAutoWidth;
                    base.OptionsView.EnableAppearanceEvenRow = value.EnableAppearanceEvenRow;
                    base.OptionsView.EnableAppearanceOddRow = value.EnableAppearanceOddRow;
                    base.OptionsView.GroupDrawMode = value.GroupDrawMode;
                    base.OptionsView.HeaderFilterButtonShowMode = value.HeaderFilterButtonShowMode;
                    base.OptionsView.NewItemRowPosition = value.NewItemRowPosition;
                    base.OptionsView.ShowAutoFilterRow = value.ShowAutoFilterRow;
                    base.OptionsView.ShowBands = value.ShowBands;
                    base.OptionsView.ShowChildrenInGroupPanel = value.ShowChildrenInGroupPanel;
                    base.OptionsView.ShowColumnHeaders = value.ShowColumnHeaders;
                    base.OptionsView.ShowDetailButtons = value.ShowDetailButtons;
                    base.OptionsView.ShowFilterPanelMode = value.ShowFilterPanelMode;
                    base.OptionsView.ShowFooter = value.ShowFooter;
                    base.OptionsView.ShowGroupExpandCollapseButtons = value.ShowGroupExpandCollapseButtons;
                    base.OptionsView.ShowGroupPanel = value.ShowGroupPanel;
                    base.OptionsView.ShowHorzLines = value.ShowHorzLines;
                    base.OptionsView.ShowIndicator = value.ShowIndicator;
                    base.OptionsView.ShowPreview = value.ShowPreview;
                    base.OptionsView.ShowPreviewLines = value.ShowPreviewLines;
                    base.OptionsView.ShowVertLines = value.ShowVertLines;
                    base.OptionsView.ShowViewCaption = value.ShowViewCaption;
                    base.OptionsView.WaitAnimationOptions = value.WaitAnimationOptions;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as OptionsView: null is ignored, and the listed behavior
        /// settings are copied into the existing object.
        /// </summary>
        public new GridOptionsBehavior OptionsBehavior
        {
            get { return base.OptionsBehavior; }
            set
            {
                if (value != null)
                {
                    base.OptionsBehavior.AllowAddRows = value.AllowAddRows;
                    base.OptionsBehavior.AllowDeleteRows = value.AllowDeleteRows;
                    base.OptionsBehavior.AllowIncrementalSearch = value.AllowIncrementalSearch;
                    base.OptionsBehavior.AllowPartialRedrawOnScrolling = value.AllowPartialRedrawOnScrolling;
                    base.OptionsBehavior.AutoExpandAllGroups = value.AutoExpandAllGroups;
                    base.OptionsBehavior.AutoPopulateColumns = value.AutoPopulateColumns;
                    base.OptionsBehavior.AutoSelectAllInEditor = value.AutoSelectAllInEditor;
                    base.OptionsBehavior.AutoUpdateTotalSummary = value.AutoUpdateTotalSummary;
                    base.OptionsBehavior.CacheValuesOnRowUpdating = value.CacheValuesOnRowUpdating;
                    base.OptionsBehavior.CopyToClipboardWithColumnHeaders = value.CopyToClipboardWithColumnHeaders;
                    base.OptionsBehavior.Editable = value.Editable;
                    base.OptionsBehavior.EditorShowMode = value.EditorShowMode;
                    base.OptionsBehavior.FocusLeaveOnTab = value.FocusLeaveOnTab;
                    base.OptionsBehavior.ImmediateUpdateRowPosition = value.ImmediateUpdateRowPosition;
                    base.OptionsBehavior.KeepFocusedRowOnUpdate = value.KeepFocusedRowOnUpdate;
                    base.OptionsBehavior.KeepGroupExpandedOnSorting = value.KeepGroupExpandedOnSorting;
                    base.OptionsBehavior.ReadOnly = value.ReadOnly;
                    base.OptionsBehavior.SmartVertScrollBar = value.SmartVertScrollBar;
                    base.OptionsBehavior.SummariesIgnoreNullValues = value.SummariesIgnoreNullValues;
                }
            }
        }

        /// <summary>
        /// Follows the same copy pattern, including the band settings such as band moving and
        /// changing a band's or a column's parent.
        /// </summary>
        public new BandedGridOptionsCustomization OptionsCustomization
        {
            get { return base.OptionsCustomization; }
            set
            {
                if (value != null)
                {
                    base.OptionsCustomization.AllowBandMoving = value.AllowBandMoving;
                    base.OptionsCustomization.AllowBandResizing = value.AllowBandResizing;
                    base.OptionsCustomization.AllowChangeBandParent = value.AllowChangeBandParent;
                    base.OptionsCustomization.AllowChangeColumnParent = value.AllowChangeColumnParent;
                    base.OptionsCustomization.AllowColumnMoving = value.AllowColumnMoving;
                    base.OptionsCustomization.AllowColumnResizing = value.AllowColumnResizing;
                    base.OptionsCustomization.AllowFilter = value.AllowFilter;
                    base.OptionsCustomization.AllowGroup = value.AllowGroup;
                    base.OptionsCustomization.AllowQuickHideColumns = value.AllowQuickHideColumns;
                    base.OptionsCustomization.AllowRowSizing = value.AllowRowSizing;
                    base.OptionsCustomization.AllowSort = value.AllowSort;
                    base.OptionsCustomization.ShowBandsInCustomizationForm = value.ShowBandsInCustomizationForm;
                }
            }
        }

        /// <summary>
        /// Follows the same copy pattern for the master-detail settings. Null leaves every current
        /// value in place.
        /// </summary>
        public new GridOptionsDetail OptionsDetail
        {
            get { return base.OptionsDetail; }
            set
            {
                if (value != null)
                {
                    base.OptionsDetail.AllowExpandEmptyDetails = value.AllowExpandEmptyDetails;
                    base.OptionsDetail.AllowOnlyOneMasterRowExpanded = value.AllowOnlyOneMasterRowExpanded;
                    base.OptionsDetail.AllowZoomDetail = value.AllowZoomDetail;
                    base.OptionsDetail.AutoZoomDetail = value.AutoZoomDetail;
                    base.OptionsDetail.EnableDetailToolTip = value.EnableDetailToolTip;
                    base.OptionsDetail.EnableMasterViewMode = value.EnableMasterViewMode;
                    base.OptionsDetail.ShowDetailTabs = value.ShowDetailTabs;
                    base.OptionsDetail.SmartDetailExpand = value.SmartDetailExpand;
                    base.OptionsDetail.SmartDetailExpandButtonMode = value.SmartDetailExpandButtonMode;
                    base.OptionsDetail.SmartDetailHeight = value.SmartDetailHeight;
                }
            }
        }

        /// <summary>
        /// The painter is swapped only when a paint style exists; without one, the base draws with
        /// whatever painter is set. The check runs on every draw, so if the painter is replaced
        /// later, the next draw puts the cached one back instead of making a new one.
        /// </summary>
        protected override void Draw(GraphicsCache e)
        {
            if (PaintStyle != null)
            {
                if (Painter != EmptyRowPainter)
                {
                    if (EmptyRowPainter == null) EmptyRowPainter = new BandedGridEmptyRowPainter(this);
                    ReplacePaint(PaintStyle, EmptyRowPainter);
                }
            }
            base.Draw(e);
        }

        /// <summary>
        /// The invalid handle is returned unchanged, without the base check; any other handle goes
        /// through the base.
        /// </summary>
        protected override int CheckRowHandle(int currentRowHandle, int newRowHandle)
        {
            if (newRowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle) return newRowHandle;
            return base.CheckRowHandle(currentRowHandle, newRowHandle);
        }
    }
}
