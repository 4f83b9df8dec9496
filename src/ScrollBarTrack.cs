/*
 * Track that keeps its thumb from getting too small. Before each measure and arrange pass, it
 * raises ViewportSize to at least a fifth of ViewportSize plus Maximum. For example, ViewportSize
 * 10 and Maximum 100 become 22, and Track then sizes the thumb from that larger ViewportSize.
 * Each pass starts from the ViewportSize the track was given, not from the one it raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuadeRia.Controls
{
    public class ScrollBarTrack : Track
    {
        /// <summary>
        /// The ViewportSize last given to the track and the one it last raised that to.
        /// </summary>
        private double _givenViewportSize = Double.NaN, _raisedViewportSize = Double.NaN;

        protected override Size MeasureOverride(Size availableSize)
        {
            raiseViewportSize();
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Repeats the adjustment here because an arrange pass can run without a new measure pass.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            raiseViewportSize();
            return base.ArrangeOverride(arrangeSize);
        }

        private void raiseViewportSize()
        {
            if (!ViewportSize.Equals(_raisedViewportSize))
                _givenViewportSize = ViewportSize;
            double viewportSize = (_givenViewportSize + Maximum) * 0.2;
            if (!Double.IsNaN(_givenViewportSize))
                viewportSize = Math.Max(_givenViewportSize, (_givenViewportSize + Maximum) * 0.2);
            _raisedViewportSize = viewportSize;
            // SetCurrentValue changes the effective value without replacing a binding or template
            // value on ViewportSize.
            SetCurrentValue(Track.ViewportSizeProperty, viewportSize);
        }
    }
}
