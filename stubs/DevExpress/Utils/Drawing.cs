// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    /// <summary>The Graphics that one paint pass draws on.</summary>
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }

    /// <summary>What a painter needs to draw one element.</summary>
    public class ObjectInfoArgs
    {
        public ObjectInfoArgs(GraphicsCache cache)
        {
            Cache = cache;
            Appearance = new AppearanceObject();
        }

        public GraphicsCache Cache { get; set; }

        public Rectangle Bounds { get; set; }

        public AppearanceObject Appearance { get; private set; }
    }

    /// <summary>Draws an element: its background, a border and the text it shows.</summary>
    public class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e)
        {
            DrawCell(e.Cache.Graphics, e.Bounds, GetDisplayText(e), e.Appearance, StringAlignment.Center);
        }

        protected virtual string GetDisplayText(ObjectInfoArgs e)
        {
            return null;
        }

        internal static void DrawCell(Graphics graphics, Rectangle bounds, string text, AppearanceObject appearance, StringAlignment alignment)
        {
            using (var back = new SolidBrush(appearance.BackColor))
            {
                graphics.FillRectangle(back, bounds);
            }
            graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            if (string.IsNullOrEmpty(text))
                return;
            using (var fore = new SolidBrush(appearance.ForeColor))
            using (var format = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
            {
                graphics.DrawString(text, appearance.Font, fore, bounds, format);
            }
        }
    }

    public class FooterCellInfoArgs : ObjectInfoArgs
    {
        public FooterCellInfoArgs(GraphicsCache cache)
            : base(cache)
        {
        }

        public string DisplayText { get; set; }
    }

    /// <summary>Draws one footer cell with its DisplayText.</summary>
    public class FooterCellPainter : ObjectPainter
    {
        protected override string GetDisplayText(ObjectInfoArgs e)
        {
            var cell = e as FooterCellInfoArgs;
            return cell == null ? null : cell.DisplayText;
        }
    }
}
