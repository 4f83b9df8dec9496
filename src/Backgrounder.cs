/*
 * Holds a background child that is built from a ControlTemplate and stretched to fill its space.
 * With AutoSize off it behaves as a plain Viewbox with Stretch.Fill, scaling the child. With
 * AutoSize on it skips the scaling: it records the size it gets through OnRenderSizeChanged and
 * ArrangeOverride, re-measures when that size changes, and arranges the child directly over the
 * whole area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuadeRia.Controls
{
    public class Backgrounder : Viewbox
    {
        public Backgrounder()
        {
            // Starts the remembered size at zero, so the first AutoSize arrange always sees a
            // change.
            Size= new Size();
            this.Stretch = Stretch.Fill;
        }


        public static readonly DependencyProperty AutoSizeProperty = DependencyProperty.Register("AutoSize", typeof(bool), typeof(Backgrounder), new FrameworkPropertyMetadata(false));
        public bool AutoSize
        {
            get { return (bool)GetValue(AutoSizeProperty); }
            set { SetValue(AutoSizeProperty, value); }
        }

        public static readonly DependencyProperty ChildTemplateProperty = DependencyProperty.Register("ChildTemplate", typeof(ControlTemplate), typeof(Backgrounder)
            , new FrameworkPropertyMetadata(null, (d, e) =>
                {
                    if ((d as Backgrounder) == null)
                        return;
                    ControlTemplate ct = e.NewValue as ControlTemplate;
                    if (ct == null)
                        return;
                    (d as Backgrounder).Child = ct.LoadContent() as UIElement;

                }));
        public ControlTemplate ChildTemplate
        {
            get { return (ControlTemplate)GetValue(ChildTemplateProperty); }
            set { SetValue(ChildTemplateProperty, value); }
        }

        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Backgrounder)
            , new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Last size given to the control in AutoSize mode. ArrangeOverride compares against it so
        /// the child is re-measured only when the size really changes.
        /// </summary>
        private Size Size
        {
            get;
            set;
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // In AutoSize mode a new render size is stored and a new layout pass is requested, so
            // measure and arrange see it.
            if (AutoSize)
            {
                Size = sizeInfo.NewSize;
                InvalidateMeasure();
                InvalidateArrange();
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (AutoSize)
            {
                // Reports Size.Empty rather than the child's desired size. In AutoSize mode the
                // size therefore comes from what the parent arranges, not from the content.
                return Size.Empty;
            }
            else
                return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (AutoSize)
            {
                if (Child != null)
                {
                    if (Size != arrangeSize)
                    {
                        Size = arrangeSize;
                        InvalidateMeasure();
                        Measure(Size);
                    }
                    // Arranges the child at the full arranged size, bypassing the base Viewbox
                    // scaling.
                    Child.Arrange(new Rect(arrangeSize));
                }
                return arrangeSize;
            }
            else
            {
                return base.ArrangeOverride(arrangeSize);
            }
        }
    }
}
