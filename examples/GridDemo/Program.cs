/*
 * Demo entry point that opens one window with a QuadeRia tab control holding two tabs, each a form
 * wrapped in TabContent and showing the same four Order rows, once through WPFGridView and once
 * through WPFAdvBandedGridView; CreateGridForm builds each form and AddPage turns it into a tab
 * page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTab;
using QuadeRia.Controls;

namespace GridDemo
{
    /// <summary>One row of the demo grids.</summary>
    public class Order
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Market { get; set; }

        public decimal Price { get; set; }

        public int Volume { get; set; }
    }

    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its UI thread, for drag and drop
        /// among other things.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();

            var tabs = new QuadeRia.Controls.TabControl.TabControl { Dock = DockStyle.Fill, AllowDrop = true, AllowSortTabByDrag = true };
            AddPage(tabs, CreateGridForm("委托", new WPFGridView()));
            AddPage(tabs, CreateGridForm("持仓", new WPFAdvBandedGridView()));

            var window = new Form { Text = "QuadeRia.Controls GridDemo", Size = new Size(720, 420) };
            window.Controls.Add(tabs);
            Application.Run(window);
        }

        private static void AddPage(QuadeRia.Controls.TabControl.TabControl tabs, Form form)
        {
            // The page text is read from the TabContent's Title after it wraps the form, and the
            // content fills the page.
            var content = new TabContent(form, null) { Dock = DockStyle.Fill };
            var page = new XtraTabPage { Text = content.Title };
            page.Controls.Add(content);
            tabs.TabPages.Add(page);
        }

        private static Form CreateGridForm(string title, DevExpress.XtraGrid.Views.Grid.GridView view)
        {
            // Shows a footer and row indicators but no group panel; IndicatorWidth 40 widens the
            // indicator column.
            view.OptionsView.ShowFooter = true;
            view.OptionsView.ShowIndicator = true;
            view.OptionsView.ShowGroupPanel = false;
            view.IndicatorWidth = 40;

            var grid = new GridControl { Dock = DockStyle.Fill };
            grid.MainView = view;
            // A new list is made on each call, so the two grids share no row objects.
            grid.DataSource = new List<Order>
            {
                new Order { Code = "600000", Name = "浦发银行", Market = "沪A", Price = 7.85m, Volume = 1200 },
                new Order { Code = "000001", Name = "平安银行", Market = "深A", Price = 11.32m, Volume = 800 },
                new Order { Code = "600519", Name = "贵州茅台", Market = "沪A", Price = 1688.00m, Volume = 10 },
                new Order { Code = "000858", Name = "五粮液", Market = "深A", Price = 142.50m, Volume = 300 },
            };

            var form = new Form { Text = title, Size = new Size(700, 360) };
            form.Controls.Add(grid);
            return form;
        }
    }
}
