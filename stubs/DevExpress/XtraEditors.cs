// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl
    {
    }

    /// <summary>A panel with its Text as a caption bar.</summary>
    public class GroupControl : Panel, ISupportInitialize
    {
        private const int CaptionHeight = 20;

        public GroupControl()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(1, CaptionHeight, System.Math.Max(0, Width - 2), System.Math.Max(0, Height - CaptionHeight - 1)); }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var caption = new Rectangle(0, 0, Width, CaptionHeight);
            e.Graphics.FillRectangle(SystemBrushes.ControlLight, caption);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, caption, SystemColors.ControlText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
