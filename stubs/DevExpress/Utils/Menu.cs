// Stand-in for the DevExpress WinForms suite (not served by any registry): a plain replacement
// for the part that QuadeRia.Controls uses, written from its callers.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem(string caption)
        {
            Caption = caption;
        }

        public DXMenuItem(string caption, EventHandler click)
            : this(caption)
        {
            if (click != null)
                Click += click;
        }

        public DXMenuItem(string caption, EventHandler click, Image image)
            : this(caption, click)
        {
            Image = image;
        }

        public string Caption { get; set; }

        public object Tag { get; set; }

        public Image Image { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem(string caption)
            : base(caption)
        {
        }

        public DXMenuCheckItem(string caption, bool check, Image image, EventHandler click)
            : base(caption, click, image)
        {
            Checked = check;
        }

        public bool Checked { get; set; }
    }

    public class DXMenuItemCollection : Collection<DXMenuItem>
    {
    }

    /// <summary>A menu of DXMenuItems, shown as a WinForms context menu.</summary>
    public class DXPopupMenu
    {
        /// <summary>Name of the context menu strip that shows a DXPopupMenu.</summary>
        public const string StripName = "DXPopupMenu";

        public DXPopupMenu()
        {
            Items = new DXMenuItemCollection();
        }

        public DXMenuItemCollection Items { get; private set; }

        protected void ShowPopup(Control control, Point point)
        {
            var strip = new ContextMenuStrip { Name = StripName };
            foreach (DXMenuItem item in Items)
            {
                var stripItem = new ToolStripMenuItem(item.Caption, item.Image);
                var checkItem = item as DXMenuCheckItem;
                // Clicking a check item here runs its Click handlers but never flips Checked, and
                // the strip item does not check on click, unlike DevExpress, where clicking a
                // DXMenuCheckItem toggles its Checked state.
                stripItem.Checked = checkItem != null && checkItem.Checked;
                stripItem.Click += delegate
                {
                    item.OnClick();
                    control.Invalidate();
                };
                strip.Items.Add(stripItem);
            }
            strip.Closed += delegate { control.BeginInvoke(new MethodInvoker(strip.Dispose)); };
            strip.Show(control, point);
        }
    }
}
