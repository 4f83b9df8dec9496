/*
 * Track that keeps its thumb from getting too small. Before each measure and arrange pass, it
 * raises ViewportSize to at least a fifth of ViewportSize plus Maximum. For example, ViewportSize
 * 10 and Maximum 100 become 22, and Track then sizes the thumb from that larger ViewportSize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuadeRia.Controls
{
    public class ScrollBarTrack : Track
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double viewportSize = (ViewportSize + Maximum) * 0.2;
            if (!Double.IsNaN(ViewportSize))
                viewportSize = Math.Max(ViewportSize, (ViewportSize + Maximum) * 0.2);
            // SetCurrentValue changes the effective value without replacing a binding or template
            // value on ViewportSize.
            SetCurrentValue(Track.ViewportSizeProperty, viewportSize);
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Repeats the adjustment here because an arrange pass can run without a new measure pass.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double viewportSize = (ViewportSize + Maximum) * 0.2;
            if (!Double.IsNaN(ViewportSize))
                viewportSize = Math.Max(ViewportSize, (ViewportSize + Maximum) * 0.2);
            SetCurrentValue(Track.ViewportSizeProperty, viewportSize);
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
