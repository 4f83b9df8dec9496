// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers. Bands are not drawn.
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid.Drawing;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridOptionsCustomization : GridOptionsCustomization
    {
        public BandedGridOptionsCustomization()
        {
            AllowBandMoving = true;
            AllowBandResizing = true;
            ShowBandsInCustomizationForm = true;
        }

        public bool AllowBandMoving { get; set; }

        public bool AllowBandResizing { get; set; }

        public bool AllowChangeBandParent { get; set; }

        public bool AllowChangeColumnParent { get; set; }

        public bool ShowBandsInCustomizationForm { get; set; }
    }

    public class AdvBandedGridOptionsView : GridOptionsView
    {
        public AdvBandedGridOptionsView()
        {
            ShowBands = true;
        }

        public bool ShowBands { get; set; }
    }

    public class BandedGridView : GridView
    {
        public new BandedGridOptionsCustomization OptionsCustomization
        {
            get { return (BandedGridOptionsCustomization)base.OptionsCustomization; }
        }

        protected override GridOptionsCustomization CreateOptionsCustomization()
        {
            return new BandedGridOptionsCustomization();
        }

        protected override BaseViewPainter CreatePainter()
        {
            return new BandedGridPainter(this);
        }
    }

    public class AdvBandedGridView : BandedGridView
    {
        public new AdvBandedGridOptionsView OptionsView
        {
            get { return (AdvBandedGridOptionsView)base.OptionsView; }
        }

        protected override GridOptionsView CreateOptionsView()
        {
            return new AdvBandedGridOptionsView();
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid.Drawing
{
    /// <summary>
    /// Adds nothing to GridPainter, so bands are not drawn even when ShowBands is true, unlike
    /// DevExpress, which paints band headers above the columns.
    /// </summary>
    public class BandedGridPainter : GridPainter
    {
        public BandedGridPainter(BandedGridView view)
            : base(view)
        {
        }
    }
}
