using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// Lays each child on the edge its attached Edge names. Left and Right children take the height
    /// between the Top and Bottom bands, Top and Bottom children the width between the Left and
    /// Right bands, and Center children (the default) share the rest. A band is as thick as its
    /// thickest child. Chart's ChartArea puts the axes on the edges and the series and grid lines
    /// in the middle, so an axis is as long as the plot area beside it.
    /// </summary>
    public class EdgePanel : Panel
    {
        public static readonly DependencyProperty EdgeProperty =
            DependencyProperty.RegisterAttached("Edge",
                typeof(Edge),
                typeof(EdgePanel),
                new FrameworkPropertyMetadata(Edge.Center,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static Edge GetEdge(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Edge)element.GetValue(EdgeProperty);
        }

        public static void SetEdge(UIElement element, Edge value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(EdgeProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The Top and Bottom bands first, at the full width, so the Left and Right children
            // know the height left between them; then Top and Bottom again at the width left
            // between Left and Right, and the Center children in what remains.
            MeasureEdge(Edge.Top, new Size(availableSize.Width, double.PositiveInfinity));
            MeasureEdge(Edge.Bottom, new Size(availableSize.Width, double.PositiveInfinity));
            double centerHeight = Math.Max(0, availableSize.Height - TopThickness - BottomThickness);
            MeasureEdge(Edge.Left, new Size(double.PositiveInfinity, centerHeight));
            MeasureEdge(Edge.Right, new Size(double.PositiveInfinity, centerHeight));
            double centerWidth = Math.Max(0, availableSize.Width - LeftThickness - RightThickness);
            MeasureEdge(Edge.Top, new Size(centerWidth, double.PositiveInfinity));
            MeasureEdge(Edge.Bottom, new Size(centerWidth, double.PositiveInfinity));
            centerHeight = Math.Max(0, availableSize.Height - TopThickness - BottomThickness);
            MeasureEdge(Edge.Center, new Size(centerWidth, centerHeight));

            double middleWidth = Math.Max(MaxDesired(Edge.Top, false), Math.Max(MaxDesired(Edge.Bottom, false), MaxDesired(Edge.Center, false)));
            double middleHeight = Math.Max(MaxDesired(Edge.Left, true), Math.Max(MaxDesired(Edge.Right, true), MaxDesired(Edge.Center, true)));
            return new Size(LeftThickness + middleWidth + RightThickness,
                            TopThickness + middleHeight + BottomThickness);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double left = LeftThickness;
            double top = TopThickness;
            double right = RightThickness;
            double bottom = BottomThickness;
            double centerWidth = Math.Max(0, finalSize.Width - left - right);
            double centerHeight = Math.Max(0, finalSize.Height - top - bottom);

            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }
                switch (GetEdge(child))
                {
                    case Edge.Left:
                        child.Arrange(new Rect(0, top, left, centerHeight));
                        break;
                    case Edge.Top:
                        child.Arrange(new Rect(left, 0, centerWidth, top));
                        break;
                    case Edge.Right:
                        child.Arrange(new Rect(left + centerWidth, top, right, centerHeight));
                        break;
                    case Edge.Bottom:
                        child.Arrange(new Rect(left, top + centerHeight, centerWidth, bottom));
                        break;
                    default:
                        child.Arrange(new Rect(left, top, centerWidth, centerHeight));
                        break;
                }
            }
            return finalSize;
        }

        double LeftThickness
        {
            get { return MaxDesired(Edge.Left, false); }
        }

        double TopThickness
        {
            get { return MaxDesired(Edge.Top, true); }
        }

        double RightThickness
        {
            get { return MaxDesired(Edge.Right, false); }
        }

        double BottomThickness
        {
            get { return MaxDesired(Edge.Bottom, true); }
        }

        void MeasureEdge(Edge edge, Size size)
        {
            foreach (UIElement child in ChildrenOn(edge))
            {
                child.Measure(size);
            }
        }

        /// <summary>
        /// The largest desired height (or width) of the children on an edge, 0 when it has none.
        /// </summary>
        double MaxDesired(Edge edge, bool height)
        {
            return ChildrenOn(edge).Select(c => height ? c.DesiredSize.Height : c.DesiredSize.Width).DefaultIfEmpty(0).Max();
        }

        IEnumerable<UIElement> ChildrenOn(Edge edge)
        {
            return InternalChildren.OfType<UIElement>().Where(c => GetEdge(c) == edge);
        }
    }
}
