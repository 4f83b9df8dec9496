/*
 * Extends the DevExpress grid view so that its four option groups can be assigned as whole
 * objects. Each setter ignores null and otherwise copies the listed settings one by one into the
 * view's existing options object, which the getter returns, so the view keeps that same object.
 * Settings not listed keep their current values. The setters copy the same sets as the banded grid
 * view's setters, except for the band-only settings. Because the properties are declared with new,
 * code that holds the view as a GridView uses the base properties instead.
 */
using DevExpress.XtraGrid.Views.Grid;

namespace QuadeRia.Controls
{
    public class WPFGridView : GridView
    {
        /// <summary>
        /// Copies the display settings, such as row appearance, headers, panels, footer, grid
        /// lines, preview and wait animation. ShowBands is not included because this view has no
        /// bands.
        /// </summary>
        public new GridOptionsView OptionsView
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
        /// Copies the editing, searching, grouping, summary and update-position settings. Any
        /// setting not listed here keeps whatever value the view already has.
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
        /// Copies the moving, resizing, filtering, grouping, hiding, row sizing and sorting
        /// permissions. The band permissions in the banded view's version are not included.
        /// </summary>
        public new GridOptionsCustomization OptionsCustomization
        {
            get { return base.OptionsCustomization; }
            set
            {
                if (value != null)
                {
                    base.OptionsCustomization.AllowColumnMoving = value.AllowColumnMoving;
                    base.OptionsCustomization.AllowColumnResizing = value.AllowColumnResizing;
                    base.OptionsCustomization.AllowFilter = value.AllowFilter;
                    base.OptionsCustomization.AllowGroup = value.AllowGroup;
                    base.OptionsCustomization.AllowQuickHideColumns = value.AllowQuickHideColumns;
                    base.OptionsCustomization.AllowRowSizing = value.AllowRowSizing;
                    base.OptionsCustomization.AllowSort = value.AllowSort;
                }
            }
        }

        /// <summary>
        /// Copies the master-detail settings, such as expanding empty details, a single expanded
        /// master row, zooming, tabs and smart detail sizing. A null value leaves all of them as
        /// they are.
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
    }
}
