/*
 * Formats DateTime values as year/month/day plus a slash and the last character of the abbreviated
 * weekday; other values use the base formatting.
 */
using System;
using System.Linq;
using System.Windows;

namespace QuadeRia.Controls.Charting
{
    public class MyDateSlidingLabel:SlidingLabel
    {
        protected override void updateText()
        {
            if (DisplayValue is DateTime)
            {
                Text = String.Format("{0:yyyy/MM/dd}", DisplayValue) + "/" + String.Format("{0:ddd}", DisplayValue).LastOrDefault();
                return;
                
            }

            base.updateText();
        }
    }
}
