using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTab;
using Xunit;

namespace QuadeRia.Controls.Tests
{
    /// <summary>Our TabControl with its drop handler open to the tests.</summary>
    public class TestTabControl : QuadeRia.Controls.TabControl.TabControl
    {
        public void Drop(XtraTabPage page, Point clientPoint)
        {
            Point screen = PointToScreen(clientPoint);
            OnDragDrop(new DragEventArgs(new DataObject(page), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None));
        }
    }

    public class TabControlTests : IDisposable
    {
        private readonly TestTabControl tabs = new TestTabControl { AllowSortTabByDrag = true };
        private readonly XtraTabPage a = new XtraTabPage { Text = "A" };
        private readonly XtraTabPage b = new XtraTabPage { Text = "B" };
        private readonly XtraTabPage c = new XtraTabPage { Text = "C" };
        private readonly WinFormsHost host;

        public TabControlTests()
        {
            tabs.TabPages.Add(a);
            tabs.TabPages.Add(b);
            tabs.TabPages.Add(c);
            host = new WinFormsHost(tabs);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private Point TabOf(XtraTabPage page)
        {
            for (int x = 0; x < tabs.Width; x++)
            {
                if (tabs.CalcHitInfo(new Point(x, 12)).Page == page)
                    return new Point(x + 5, 12);
            }
            throw new InvalidOperationException("no tab for " + page.Text);
        }

        private string Order()
        {
            return string.Concat(tabs.TabPages.Select(p => p.Text));
        }

        [Fact]
        public void DroppingTabOnAnotherSwapsThemAndSelectsDragged()
        {
            tabs.SelectedTabPage = b;

            tabs.Drop(a, TabOf(c));

            Assert.Equal("CBA", Order());
            Assert.Same(a, tabs.SelectedTabPage);
        }

        [Fact]
        public void DropOffTheTabsGoesToLastPage()
        {
            tabs.Drop(a, new Point(tabs.Width / 2, tabs.Height / 2));

            Assert.Equal("CBA", Order());
        }

        [Fact]
        public void DropOnSameTabChangesNothing()
        {
            tabs.SelectedTabPage = c;

            tabs.Drop(b, TabOf(b));

            Assert.Equal("ABC", Order());
            Assert.Same(c, tabs.SelectedTabPage);
        }

        [Fact]
        public void DropOfPageFromAnotherTabControlChangesNothing()
        {
            var other = new TestTabControl();
            var foreign = new XtraTabPage { Text = "D" };
            other.TabPages.Add(foreign);

            tabs.Drop(foreign, TabOf(b));

            Assert.Equal("ABC", Order());
            Assert.Contains(foreign, other.TabPages);
        }
    }

    public class TabContentTests
    {
        [Fact]
        public void HostsFormAndRemovesItselfWhenFormGoes()
        {
            var form = new Form { Text = "委托", Size = new Size(320, 240) };
            var content = new TabContent(form, null);
            var page = new XtraTabPage();
            page.Controls.Add(content);

            Assert.Equal("委托", content.Title);
            Assert.False(form.TopLevel);
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Assert.Equal(DockStyle.Fill, form.Dock);
            Assert.Equal(new Control[] { form }, content.Controls.Cast<Control>());
            Assert.Equal(new Size(320, 240), content.Size);

            form.Dispose();

            Assert.Empty(page.Controls);
        }

        [Fact]
        public void GivenTitleWinsOverFormText()
        {
            var content = new TabContent(new Form { Text = "委托" }, "持仓");

            Assert.Equal("持仓", content.Title);
        }

        [Fact]
        public void NullFormLeavesDesignedContent()
        {
            var content = new TabContent(null, "持仓");

            Assert.Null(content.Title);
            Assert.Single(content.Controls);
        }
    }
}
