/*
 * Thin wrappers over DrawingContext: a line, a TextBlock's text drawn with its own font settings,
 * and an open polyline through a list of points.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuadeRia.Common.Utils
{
    /// <summary>
    /// 在 DrawingContext 上画线、文字和折线的公用方法
    /// </summary>
    public static class DrawingHelper
    {
        public static void DrawLine(DrawingContext drawingContext, Point start, Point end, Pen pen)
        {
            drawingContext.DrawLine(pen, start, end);
        }

        /// <summary>
        /// 用 TextBlock 的字体、字号和前景色在 origin（文字左上角）处画出它的 Text
        /// </summary>
        public static void DrawText(DrawingContext drawingContext, TextBlock textBlock, Point origin)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            // Passing the TextBlock's PixelsPerDip lets the text render for the DPI of its
            // monitor; FormattedText gets no maximum width, so the text is neither wrapped nor
            // cut.
            var formattedText = new FormattedText(textBlock.Text, CultureInfo.CurrentCulture, textBlock.FlowDirection,
                typeface, textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            drawingContext.DrawText(formattedText, origin);
        }

        /// <summary>
        /// 按列表顺序把各点连成一条折线；少于两个点时什么也不画
        /// </summary>
        /// <param name="isSmoothJoin">拐点处是否平滑连接</param>
        public static void DrawCurve(DrawingContext drawingContext, List<Point> points, Pen pen, bool isSmoothJoin)
        {
            if (points == null || points.Count < 2)
            {
                return;
            }
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // Neither filled nor closed, so the last point is not joined back to the first.
                context.BeginFigure(points[0], false, false);
                context.PolyLineTo(points.Skip(1).ToList(), true, isSmoothJoin);
            }
            // Freezing makes the geometry read-only, so WPF need not watch it for changes; the
            // null brush leaves it unfilled.
            geometry.Freeze();
            drawingContext.DrawGeometry(null, pen, geometry);
        }
    }
}
