/*
 * Shows a formatted value as text. DisplayValue goes through String.Format with DisplayFormat and
 * DisplayFormatProvider, and a change to any of the three recomputes Text. Text has a protected
 * setter, so outside code changes it only through those inputs, while subclasses can replace the
 * formatting by overriding updateText. Its look comes from a default style keyed by the type, and
 * it takes no part in hit testing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuadeRia.Controls.Charting
{
    public class SlidingLabel : Control
    {
        #region Dependency Properties
        public static readonly DependencyProperty DependentAxisProperty =
            DependencyProperty.Register("DependentAxis", typeof(AxisBase), typeof(SlidingLabel),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty TextProperty=
        DependencyProperty.Register("Text", typeof(String), typeof(SlidingLabel),
        new UIPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty DisplayValueProperty =
        DependencyProperty.Register("DisplayValue", typeof(Object), typeof(SlidingLabel),
        new UIPropertyMetadata(null, onDisplayValuePropertyChanged));

        /// <summary>
        /// Defaults to "{0}", which inserts the value as is.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatProperty =
        DependencyProperty.Register("DisplayFormat", typeof(String), typeof(SlidingLabel),
        new UIPropertyMetadata("{0}", onDisplayFormatPropertyChanged));

        /// <summary>
        /// When this is null, String.Format falls back to the current culture.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatProviderProperty =
        DependencyProperty.Register("DisplayFormatProvider", typeof(IFormatProvider), typeof(SlidingLabel),
        new UIPropertyMetadata(null, onDisplayFormatProviderPropertyChanged));
        #endregion
        #region Constructors
        static SlidingLabel()
        {
            FocusVisualStyleProperty.OverrideMetadata(typeof(SlidingLabel), new FrameworkPropertyMetadata(null));
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(SlidingLabel), new FrameworkPropertyMetadata(true));
            // Hit testing is off, so the label never blocks mouse input meant for elements beneath
            // it.
            IsHitTestVisibleProperty.OverrideMetadata(typeof(SlidingLabel), new FrameworkPropertyMetadata(false));
            // Points the theme lookup at a style keyed by SlidingLabel, so the control's template
            // comes from that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingLabel), new FrameworkPropertyMetadata(typeof(SlidingLabel)));
        }
        #endregion
        #region  Protected Method
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        /// <summary>
        /// For example, DisplayFormat "{0:F2}" with a DisplayValue of 3.14159 gives "3.14" under an
        /// invariant provider. A null DisplayValue with the default format yields an empty string.
        /// </summary>
        protected virtual void updateText()
        {
            Text = String.Format(DisplayFormatProvider, DisplayFormat, DisplayValue);
        }
        #endregion

        #region Public Properties
        public AxisBase DependentAxis
        {
            get { return (AxisBase)GetValue(DependentAxisProperty); }
            set { SetValue(DependentAxisProperty, value); }
        }
        /// <summary>
        /// Read-only from outside; only updateText writes it.
        /// </summary>
        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            protected set { SetValue(TextProperty, value); }
        }
        
        public Object DisplayValue
        {
            get { return GetValue(DisplayValueProperty); }
            set { SetValue(DisplayValueProperty, value); }
        }
        public static void onDisplayValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidingLabel label = d as SlidingLabel;
            label.onDisplayValuePropertyChanged(e);
        }
        /// <summary>
        /// Each of the three input callbacks just reformats, so setting them in any order ends with
        /// the same text.
        /// </summary>
        public void onDisplayValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateText();
        }

        public String DisplayFormat
        {
            get { return (String)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }        
        public static void onDisplayFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidingLabel label = d as SlidingLabel;
            label.onDisplayFormatPropertyChanged(e);
        }
        public void onDisplayFormatPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateText();
        }

        
        public IFormatProvider DisplayFormatProvider
        {
            get { return (IFormatProvider)GetValue(DisplayFormatProviderProperty); }
            set { SetValue(DisplayFormatProviderProperty, value); }
        }

        public static void onDisplayFormatProviderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidingLabel label = d as SlidingLabel;
            label.onDisplayFormatProviderPropertyChanged(e);
        }
        public void onDisplayFormatProviderPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateText();
        }
        #endregion
    }
}
