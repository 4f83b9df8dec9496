/*
 * Resizes the label's text to fit its arranged space, between MinFontSize and MaxFontSize. On
 * every arrange pass it measures the text content with ViewHelper.CalculateFontSize, using the
 * current font settings, the arranged size and Padding, and applies the result before normal
 * arranging.
 */
using System.Windows;
using QuadeRia.Common.Helpers;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using QuadeRia.Common.Utils;

namespace QuadeRia.Controls
{
    public class AutoFontSizeLabel : System.Windows.Controls.Label
    {
        /// <summary>
        /// Largest font size the label may choose. It defaults to 48 and binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty MaxFontSizeProperty= DependencyProperty.Register("MaxFontSize", typeof(int), typeof(AutoFontSizeLabel)
            , new FrameworkPropertyMetadata(48, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault|FrameworkPropertyMetadataOptions.Journal));
        public int MaxFontSize
        {
            get { return (int)this.GetValue(MaxFontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }

        /// <summary>
        /// Smallest font size the label may choose. It defaults to 12.
        /// </summary>
        public static readonly DependencyProperty MinFontSizeProperty = DependencyProperty.Register("MinFontSize", typeof(int), typeof(AutoFontSizeLabel)
            , new FrameworkPropertyMetadata(12, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));
        public int MinFontSize
        {
            get { return (int)this.GetValue(MinFontSizeProperty); }
            set { SetValue(MinFontSizeProperty, value); }
        }
        public AutoFontSizeLabel()
            : base()
        {
        }
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Only non-visual content is resized, because it is measured through its ToString()
            // text. A UIElement child keeps its own layout, and null content is skipped.
            if (Content != null && !(Content is UIElement))
            {
                double newFontSize = ViewHelper.CalculateFontSize(MaxFontSize, MinFontSize, Content.ToString(),
                                    FontFamily, FontStyle, FontWeight, FontStretch, arrangeBounds, Padding);
                // FontSize affects measure in WPF, so it is assigned only when it really differs.
                // Otherwise each arrange would trigger another layout pass.
                if (!Functions.Equal(FontSize, newFontSize))
                    FontSize = newFontSize;
            }

            return base.ArrangeOverride(arrangeBounds);
        }
             

    }
}
