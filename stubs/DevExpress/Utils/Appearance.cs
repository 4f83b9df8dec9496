// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>Font and colours of one painted element.</summary>
    public class AppearanceObject
    {
        public AppearanceObject()
            : this(SystemColors.Window, SystemColors.WindowText)
        {
        }

        public AppearanceObject(Color backColor, Color foreColor)
        {
            BackColor = backColor;
            ForeColor = foreColor;
            Font = Control.DefaultFont;
        }

        public Font Font { get; set; }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public void Assign(AppearanceObject source)
        {
            Font = source.Font;
            BackColor = source.BackColor;
            ForeColor = source.ForeColor;
        }
    }
}
