// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.Drawing;
using System.Linq;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Card
{
    public enum AnimationType { Default, NeverAnimate, AnimateAllContent, AnimateFocusedItem }

    /// <summary>
    /// Of these options the painter reads only ShowCardCaption and ShowFieldCaptions; the others,
    /// such as ShowEmptyFields or ShowLines, are stored but change nothing on screen, unlike in
    /// DevExpress.
    /// </summary>
    public class CardOptionsView : ColumnViewOptionsView
    {
        public CardOptionsView()
        {
            ShowCardCaption = true;
            ShowCardExpandButton = true;
            ShowEmptyFields = true;
            ShowFieldCaptions = true;
            ShowHorzScrollBar = true;
            ShowLines = true;
            ShowQuickCustomizeButton = true;
        }

        public AnimationType AnimationType { get; set; }

        public bool ShowCardCaption { get; set; }

        public bool ShowCardExpandButton { get; set; }

        public bool ShowEmptyFields { get; set; }

        public bool ShowFieldCaptions { get; set; }

        public bool ShowFieldHints { get; set; }

        public bool ShowHorzScrollBar { get; set; }

        public bool ShowLines { get; set; }

        public bool ShowQuickCustomizeButton { get; set; }
    }

    public class CardOptionsBehavior : ColumnViewOptionsBehavior
    {
        public CardOptionsBehavior()
        {
            AllowExpandCollapse = true;
            AutoFocusNewCard = true;
            Sizeable = true;
        }

        public bool AllowExpandCollapse { get; set; }

        public bool AutoFocusNewCard { get; set; }

        public bool AutoHorzWidth { get; set; }

        public bool FieldAutoHeight { get; set; }

        public bool Sizeable { get; set; }

        public bool UseTabKey { get; set; }
    }

    /// <summary>Shows each row as a card of "caption: value" lines.</summary>
    public class CardView : ColumnView
    {
        private const int CardWidth = 200;
        private const int LineHeight = 18;

        public CardView()
        {
            OptionsView = new CardOptionsView();
            OptionsBehavior = new CardOptionsBehavior();
        }

        public CardOptionsView OptionsView { get; private set; }

        public CardOptionsBehavior OptionsBehavior { get; private set; }

        public override BaseViewInfo GetViewInfo()
        {
            return new BaseViewInfo();
        }

        protected override BaseViewPainter CreatePainter()
        {
            return new CardPainter(this);
        }

        private class CardPainter : BaseViewPainter
        {
            public CardPainter(CardView view)
                : base(view)
            {
            }

            /// <summary>
            /// Lays every card out in a single row from left to right, without wrapping or
            /// scrolling, unlike DevExpress, which arranges cards in columns and scrolls them.
            /// </summary>
            public override void Draw(GraphicsCache cache)
            {
                var view = (CardView)View;
                Graphics graphics = cache.Graphics;
                graphics.Clear(SystemColors.Control);
                GridColumn[] columns = view.VisibleColumns.ToArray();
                int height = (columns.Length + (view.OptionsView.ShowCardCaption ? 1 : 0)) * LineHeight + 4;
                int x = 4;
                for (int row = 0; row < view.DataRowCount; row++, x += CardWidth + 8)
                {
                    var card = new Rectangle(x, 4, CardWidth, height);
                    graphics.FillRectangle(row == view.FocusedRowHandle ? SystemBrushes.Info : SystemBrushes.Window, card);
                    graphics.DrawRectangle(SystemPens.ControlDark, card);
                    int y = card.Top + 2;
                    if (view.OptionsView.ShowCardCaption)
                    {
                        // The caption is always "Card n", whereas DevExpress builds it from the
                        // view's CardCaptionFormat.
                        graphics.DrawString("Card " + (row + 1), SystemFonts.DefaultFont, SystemBrushes.ControlText, card.Left + 4, y);
                        y += LineHeight;
                    }
                    foreach (GridColumn column in columns)
                    {
                        string text = (view.OptionsView.ShowFieldCaptions ? column.Caption + ": " : string.Empty) + view.GetRowCellDisplayText(row, column);
                        graphics.DrawString(text, SystemFonts.DefaultFont, SystemBrushes.WindowText, card.Left + 4, y);
                        y += LineHeight;
                    }
                }
            }
        }
    }
}
