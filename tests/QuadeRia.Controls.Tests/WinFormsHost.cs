/*
 * Test helpers: a two-property order row, a GridControl subclass that exposes its protected mouse
 * and Enter handlers, and a host that shows a control docked in a 500 by 400 form. The host also
 * renders a control to a bitmap and finds the grid's popup menu by its strip name. Parallel test
 * runs are turned off for the assembly, so forms and the named popup menu are never shared between
 * tests running at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRia.Controls.Tests
{
    public class Order
    {
        public string Code { get; set; }

        public string Market { get; set; }
    }

    /// <summary>Our GridControl with its mouse handlers open to the tests.</summary>
    public class TestGrid : GridControl
    {
        public void Press(MouseButtons button, Point point)
        {
            // The event reports one click and a wheel delta of zero.
            OnMouseDown(new MouseEventArgs(button, 1, point.X, point.Y, 0));
        }

        public void Release(MouseButtons button, Point point)
        {
            OnMouseUp(new MouseEventArgs(button, 1, point.X, point.Y, 0));
        }

        public void RaiseEnter()
        {
            OnEnter(EventArgs.Empty);
        }
    }

    /// <summary>Shows a control in a form on the screen, as a program does.</summary>
    public sealed class WinFormsHost : IDisposable
    {
        public WinFormsHost(Control control)
        {
            Form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(20, 20), Size = new Size(500, 400) };
            control.Dock = DockStyle.Fill;
            Form.Controls.Add(control);
            Form.Show();
            // Pending messages are processed so the form is laid out and painted before a test
            // reads it.
            Application.DoEvents();
        }

        public Form Form { get; private set; }

        public static List<Order> Orders()
        {
            return new List<Order>
            {
                new Order { Code = "600000", Market = "SH" },
                new Order { Code = "000001", Market = "SZ" },
                new Order { Code = "600519", Market = "SH" },
            };
        }

        public static Bitmap Render(Control control)
        {
            // The bitmap takes the control's own size. A control docked in the host fills the
            // form's client area.
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        /// <summary>The grid menu on the screen, or null.</summary>
        public static ContextMenuStrip ShownMenu()
        {
            Application.DoEvents();
            // A strip that exists but is hidden counts as no menu.
            var strip = ToolStripManager.FindToolStrip(DXPopupMenu.StripName) as ContextMenuStrip;
            return strip != null && strip.Visible ? strip : null;
        }

        public void Dispose()
        {
            ContextMenuStrip strip;
            // Every strip with the popup name is disposed until none is found, so a menu left by
            // one test cannot be found by the next.
            while ((strip = ToolStripManager.FindToolStrip(DXPopupMenu.StripName) as ContextMenuStrip) != null)
                strip.Dispose();
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
