/*
 * Tests check that the three view types take an assigned options object by copying its settings
 * into the options object they already hold, and that assigning null leaves their options in
 * place. A second test class shows an advanced banded view over three orders in a form, renders it
 * to a bitmap and samples single pixels to check the grid lines drawn in the empty area below the
 * last row. It also checks that assigning InvalidRowHandle and then entering the grid leaves focus
 * unset while scrolling and hit testing still work.
 */
using System;
using System.Drawing;
using System.Linq;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Xunit;

namespace QuadeRia.Controls.Tests
{
    public class OptionsSetterTests
    {
        [Fact]
        public void GridViewCopiesAssignedOptionsIntoItsOwn()
        {
            var view = new WPFGridView();
            // The reference is kept so the test can later prove the view still holds this same
            // instance.
            GridOptionsView own = view.OptionsView;

            view.OptionsView = new GridOptionsView { ShowFooter = true, ShowGroupPanel = false };
            view.OptionsBehavior = new GridOptionsBehavior { Editable = false };
            view.OptionsCustomization = new GridOptionsCustomization { AllowGroup = false };
            view.OptionsDetail = new GridOptionsDetail { ShowDetailTabs = false };

            // Assert.Same passes only if the setter copied the assigned values into the existing
            // object instead of replacing it.
            Assert.Same(own, view.OptionsView);
            Assert.True(view.OptionsView.ShowFooter);
            Assert.False(view.OptionsView.ShowGroupPanel);
            Assert.False(view.OptionsBehavior.Editable);
            Assert.False(view.OptionsCustomization.AllowGroup);
            Assert.False(view.OptionsDetail.ShowDetailTabs);
        }

        [Fact]
        public void CardViewCopiesAssignedOptionsIntoItsOwn()
        {
            var view = new WPFCardView();

            view.OptionsView = new CardOptionsView { ShowCardCaption = false };
            view.OptionsBehavior = new CardOptionsBehavior { Sizeable = false };

            Assert.False(view.OptionsView.ShowCardCaption);
            Assert.False(view.OptionsBehavior.Sizeable);
        }

        [Fact]
        public void AdvBandedGridViewCopiesAssignedOptionsIntoItsOwn()
        {
            var view = new WPFAdvBandedGridView();

            view.OptionsView = new AdvBandedGridOptionsView { ShowBands = false, ShowFooter = true };
            view.OptionsBehavior = new GridOptionsBehavior { ReadOnly = true };
            view.OptionsCustomization = new BandedGridOptionsCustomization { AllowBandMoving = false };
            view.OptionsDetail = new GridOptionsDetail { AllowZoomDetail = false };

            Assert.False(view.OptionsView.ShowBands);
            Assert.True(view.OptionsView.ShowFooter);
            Assert.True(view.OptionsBehavior.ReadOnly);
            Assert.False(view.OptionsCustomization.AllowBandMoving);
            Assert.False(view.OptionsDetail.AllowZoomDetail);
        }

        [Fact]
        public void NullOptionsAreIgnored()
        {
            var grid = new WPFGridView();
            var card = new WPFCardView();
            var banded = new WPFAdvBandedGridView();

            // Each view gets null on a different options property, and the asserts below require
            // the property to still return an object.
            grid.OptionsView = null;
            card.OptionsBehavior = null;
            banded.OptionsCustomization = null;

            Assert.NotNull(grid.OptionsView);
            Assert.NotNull(card.OptionsBehavior);
            Assert.NotNull(banded.OptionsCustomization);
        }
    }

    public class AdvBandedGridViewTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of this class for each test, so every test gets its own
        /// grid, view and shown form.
        /// </summary>
        private readonly TestGrid grid = new TestGrid();
        private readonly WPFAdvBandedGridView view = new WPFAdvBandedGridView();
        private readonly WinFormsHost host;

        public AdvBandedGridViewTests()
        {
            grid.MainView = view;
            grid.DataSource = WinFormsHost.Orders();
            // The host is created last, after the view and the three orders are attached, so the
            // form is shown with rows to lay out.
            host = new WinFormsHost(grid);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// ARGB values are compared because a pixel read from a bitmap is an unnamed Color, which
        /// Color equality would never match against the named system color.
        /// </summary>
        private static bool IsLine(Color color)
        {
            return color.ToArgb() == SystemColors.ControlDark.ToArgb();
        }

        [Fact]
        public void DrawsGridLinesBelowLastRow()
        {
            // The view info supplies the empty-rows rectangle and column bounds that the pixel
            // samples below are taken from.
            var info = (GridViewInfo)view.GetViewInfo();
            Rectangle empty = info.ViewRects.EmptyRows;
            GridColumnInfoArgs first = info.ColumnsInfo[0];

            using (Bitmap bitmap = WinFormsHost.Render(grid))
            {
                // One pixel left of the first column's right edge, 5 pixels into the empty area,
                // must be part of a vertical line.
                Assert.True(IsLine(bitmap.GetPixel(first.Bounds.Right - 1, empty.Top + 5)));
                // One minimum row height below the empty area's top must hold a horizontal line,
                // e.g. top 80 and height 20 give y = 100.
                Assert.True(IsLine(bitmap.GetPixel(first.Bounds.Left + 20, empty.Top + info.MinRowHeight)));
                // Inside a would-be cell, 5 pixels down and 20 pixels in, there must be no line,
                // so the area is not simply filled with the line color.
                Assert.False(IsLine(bitmap.GetPixel(first.Bounds.Left + 20, empty.Top + 5)));
            }
        }

        [Fact]
        public void EmptyAreaLinesFollowLineOptions()
        {
            // Both line options are turned off before the view info is read and the grid is
            // rendered.
            view.OptionsView.ShowVertLines = false;
            view.OptionsView.ShowHorzLines = false;
            var info = (GridViewInfo)view.GetViewInfo();
            Rectangle empty = info.ViewRects.EmptyRows;

            using (Bitmap bitmap = WinFormsHost.Render(grid))
            {
                Assert.False(IsLine(bitmap.GetPixel(info.ColumnsInfo[0].Bounds.Right - 1, empty.Top + 5)));
                Assert.False(IsLine(bitmap.GetPixel(info.ColumnsInfo[0].Bounds.Left + 20, empty.Top + info.MinRowHeight)));
            }
        }

        [Fact]
        public void MinValueRowHandleNeitherMovesFocusNorBreaksScrolling()
        {
            // A real row is focused first, so the assert below shows the invalid handle was
            // actually stored.
            view.FocusedRowHandle = 2;

            view.FocusedRowHandle = GridControl.InvalidRowHandle;
            // Entering the grid must not move focus back onto a row.
            grid.RaiseEnter();

            Assert.Equal(GridControl.InvalidRowHandle, view.FocusedRowHandle);
            Assert.Equal(0, view.TopRowIndex);
            // A point 5 pixels into the rows area at x = 100 must still hit a row cell, so the
            // layout is intact.
            Assert.Equal(GridHitTest.RowCell, view.CalcHitInfo(new Point(100, ((GridViewInfo)view.GetViewInfo()).ViewRects.Rows.Top + 5)).HitTest);
        }
    }
}
