// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

    public enum CacheRowValuesMode { CacheAll, Disabled }

    /// <summary>The view options that every column view has.</summary>
    public class ColumnViewOptionsView
    {
        /// <summary>
        /// The options classes in this stub are plain auto-properties with no link to any view, so
        /// setting one raises no change notice and does not refresh anything. In DevExpress, an
        /// options object notifies its view when an option changes, and the view then applies the
        /// change.
        /// </summary>
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }

        public bool ShowViewCaption { get; set; }
    }

    /// <summary>The behaviour options that every column view has.</summary>
    public class ColumnViewOptionsBehavior
    {
        public ColumnViewOptionsBehavior()
        {
            AllowAddRows = true;
            AllowDeleteRows = true;
            AutoPopulateColumns = true;
            AutoSelectAllInEditor = true;
            Editable = true;
        }

        public bool AllowAddRows { get; set; }

        public bool AllowDeleteRows { get; set; }

        public bool AutoPopulateColumns { get; set; }

        public bool AutoSelectAllInEditor { get; set; }

        public CacheRowValuesMode CacheValuesOnRowUpdating { get; set; }

        public bool Editable { get; set; }

        public EditorShowMode EditorShowMode { get; set; }

        public bool FocusLeaveOnTab { get; set; }

        public bool ImmediateUpdateRowPosition { get; set; }

        public bool KeepFocusedRowOnUpdate { get; set; }

        public bool ReadOnly { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum GroupDrawMode { Default, Standard, Office }

    public enum FilterButtonShowMode { Default, Button, SmartTag }

    public enum NewItemRowPosition { None, Top, Bottom }

    public enum WaitAnimationOptions { Default, Indicator, Panel }

    public enum DetailExpandButtonMode { Default, AlwaysEnabled, CheckAllDetails, CheckDefaultDetail }

    public class GridOptionsView : ColumnViewOptionsView
    {
        public GridOptionsView()
        {
            ColumnAutoWidth = true;
            ShowColumnHeaders = true;
            ShowDetailButtons = true;
            ShowGroupExpandCollapseButtons = true;
            ShowGroupPanel = true;
            ShowHorzLines = true;
            ShowIndicator = true;
            ShowPreviewLines = true;
            ShowVertLines = true;
        }

        public bool ColumnAutoWidth { get; set; }

        public bool EnableAppearanceEvenRow { get; set; }

        public bool EnableAppearanceOddRow { get; set; }

        public GroupDrawMode GroupDrawMode { get; set; }

        public FilterButtonShowMode HeaderFilterButtonShowMode { get; set; }

        public NewItemRowPosition NewItemRowPosition { get; set; }

        public bool ShowAutoFilterRow { get; set; }

        public bool ShowChildrenInGroupPanel { get; set; }

        public bool ShowColumnHeaders { get; set; }

        public bool ShowDetailButtons { get; set; }

        public bool ShowFooter { get; set; }

        public bool ShowGroupExpandCollapseButtons { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool ShowHorzLines { get; set; }

        public bool ShowIndicator { get; set; }

        public bool ShowPreview { get; set; }

        public bool ShowPreviewLines { get; set; }

        public bool ShowVertLines { get; set; }

        public WaitAnimationOptions WaitAnimationOptions { get; set; }
    }

    public class GridOptionsBehavior : ColumnViewOptionsBehavior
    {
        public GridOptionsBehavior()
        {
            AutoUpdateTotalSummary = true;
            SmartVertScrollBar = true;
        }

        public bool AllowIncrementalSearch { get; set; }

        public bool AllowPartialRedrawOnScrolling { get; set; }

        public bool AutoExpandAllGroups { get; set; }

        public bool AutoUpdateTotalSummary { get; set; }

        public bool CopyToClipboardWithColumnHeaders { get; set; }

        public bool KeepGroupExpandedOnSorting { get; set; }

        public bool SmartVertScrollBar { get; set; }

        public bool SummariesIgnoreNullValues { get; set; }
    }

    public class GridOptionsCustomization
    {
        public GridOptionsCustomization()
        {
            AllowColumnMoving = true;
            AllowColumnResizing = true;
            AllowFilter = true;
            AllowGroup = true;
            AllowQuickHideColumns = true;
            AllowSort = true;
        }

        public bool AllowColumnMoving { get; set; }

        public bool AllowColumnResizing { get; set; }

        public bool AllowFilter { get; set; }

        public bool AllowGroup { get; set; }

        public bool AllowQuickHideColumns { get; set; }

        public bool AllowRowSizing { get; set; }

        public bool AllowSort { get; set; }
    }

    public class GridOptionsDetail
    {
        public GridOptionsDetail()
        {
            AllowZoomDetail = true;
            EnableMasterViewMode = true;
            ShowDetailTabs = true;
        }

        public bool AllowExpandEmptyDetails { get; set; }

        public bool AllowOnlyOneMasterRowExpanded { get; set; }

        public bool AllowZoomDetail { get; set; }

        public bool AutoZoomDetail { get; set; }

        public bool EnableDetailToolTip { get; set; }

        public bool EnableMasterViewMode { get; set; }

        public bool ShowDetailTabs { get; set; }

        public bool SmartDetailExpand { get; set; }

        public DetailExpandButtonMode SmartDetailExpandButtonMode { get; set; }

        public bool SmartDetailHeight { get; set; }
    }
}
