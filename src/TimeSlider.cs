/*
 * Turns a WPF Slider into a minute-by-minute time picker whose integer Value is a key into
 * TimeDic, filled by ChangeLabel for the current TickType together with the Time1 to Time7
 * captions. Every 30 seconds a timer, via the dispatcher, moves SelectionEnd to the last position
 * whose time has passed and resizes the PART_Selection rectangle. ValueChanged shows the
 * position's time on the thumb label and pulls Value back to SelectionEnd. SelectedTime changes
 * only on left-button release or in SetToLastUsable. OnApplyTemplate collects tick rectangles and
 * labels, and OnRenderSizeChanged places them in proportion to the width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Timers;
using QuadeRia.Common;
namespace QuadeRia.Controls
{
    public class TimeSlider : Slider
    {
        private Rectangle RecSelection;
        private Border BackBorder;

        #region 依赖属性

        public static readonly DependencyProperty TicksBrushProperty =
            DependencyProperty.Register("TicksBrush", typeof(Brush), typeof(TimeSlider), new
                FrameworkPropertyMetadata(Brushes.White,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                    FrameworkPropertyMetadataOptions.Journal));

        /// <summary>
        /// Registered as attached but read and written through the instance wrapper;
        /// OnApplyTemplate stores the template's Thumb part here, and ValueChanged writes the time
        /// into its Label.
        /// </summary>
        public static readonly DependencyProperty ThumbBarProperty = DependencyProperty.RegisterAttached("ThumbBar", typeof(LabelThumb), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                    FrameworkPropertyMetadataOptions.Journal));

        /// <summary>
        /// Tick样式
        /// F：18等分刻度
        /// S：4等分刻度
        /// </summary>
        public static readonly DependencyProperty TickTypeProperty =
            DependencyProperty.Register("TickType", typeof(char), typeof(TimeSlider), new
                FrameworkPropertyMetadata('S', FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, TickTypePropertyCallback));

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the metadata is created during type
        /// initialization, so it is the class load time rather than the time a slider is built.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(DateTime), typeof(TimeSlider), new
                FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time1Property =
            DependencyProperty.Register("Time1", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time2Property =
            DependencyProperty.Register("Time2", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time3Property =
            DependencyProperty.Register("Time3", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time4Property =
            DependencyProperty.Register("Time4", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time5Property =
            DependencyProperty.Register("Time5", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time6Property =
            DependencyProperty.Register("Time6", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static readonly DependencyProperty Time7Property =
            DependencyProperty.Register("Time7", typeof(string), typeof(TimeSlider), new
                FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        #endregion

        #region 默认构造函数
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public TimeSlider()
        {
            this.ValueChanged += new RoutedPropertyChangedEventHandler<double>(TimeSlider_ValueChanged);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Interval = 30*1000;
            timer.Start();
            // 卸载时停止计时器(否则计时器一直运行并持有本控件),再次加载时重新启动
            Loaded += (sender, e) => timer.Start();
            Unloaded += (sender, e) => timer.Stop();
            // TimeDic keys start at 1, so the selection also starts at position 1.
            SelectionStart = 1;
        }

        public override void EndInit()
        {
            base.EndInit();
        }

        private Timer timer = new Timer();
       /// <summary>
       /// System.Timers.Timer raises Elapsed on a thread-pool thread, while SelectionEnd and the
       /// selection rectangle belong to the UI thread, so the work is posted with BeginInvoke
       /// instead of run here.
       /// </summary>
       private  void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
           CommonDispatcher.Dispatcher.BeginInvoke(new Action(() => UpdateUsableTime()));
        }
       /// <summary>
       /// Before the first entry only position 1 is usable; after the last entry every position is;
       /// otherwise the scan finds the cut. Does nothing while TimeDic is empty, as it is until
       /// ChangeLabel first runs.
       /// </summary>
       private void UpdateUsableTime()
       {
           if (TimeDic != null && TimeDic.Count > 0)
           {
               if (TimeDic.Values.First() > DateTime.Now)
               {
                   SelectionEnd = 1;
               }
               else if (TimeDic.Values.Last() < DateTime.Now)
               {
                   SelectionEnd = TimeDic.Keys.LastOrDefault();
               }
               else
               {
                   // i counts entries from 0 while keys count from 1, so stopping at the first
                   // future entry yields that entry's key minus one, the last passed minute; e.g.
                   // default layout at 9:45:30, the first future entry is key 17 (9:46) and
                   // SelectionEnd becomes 16 (9:45).
                   int i = 0;
                   foreach (var time in TimeDic)
                   {
                       if (time.Value > DateTime.Now)
                       {
                           SelectionEnd = i;
                           break;
                       }
                       i++;
                   }
               }
			   // Resizes only once the template has supplied both parts; the zero check keeps the
			   // division below from producing infinity or NaN.
			   if(RecSelection!=null&&BackBorder!=null)
					    {//Maximum=0时 修改RecSelection宽度
						  if(Maximum==0)
						  {
						    RecSelection.Width=0;
						  }
						  else
						   {
						   // Width follows the usable share of the range; e.g. a 480 px track,
						   // Maximum 240 and SelectionEnd 120 give 240 px.
						   RecSelection.Width=BackBorder.ActualWidth*SelectionEnd/Maximum;
						   }
					   }
                }
       }
        #endregion

        #region 实现

        /// <summary>
        /// Points DefaultStyleKey at TimeSlider so the theme style for this type, not the plain
        /// Slider style, supplies the template with the named parts read in OnApplyTemplate.
        /// </summary>
        static TimeSlider()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSlider), new FrameworkPropertyMetadata(typeof(TimeSlider)));
        }

        public override void OnApplyTemplate()
        {
            this.ThumbBar = this.GetTemplateChild("Thumb") as LabelThumb;
            this.LbTime1 = this.GetTemplateChild("time1") as Label;
            this.LbTime2 = this.GetTemplateChild("time2") as Label;
            this.LbTime3 = this.GetTemplateChild("time3") as Label;
            this.LbTime4 = this.GetTemplateChild("time4") as Label;
            this.LbTime5 = this.GetTemplateChild("time5") as Label;
            this.LbTime6 = this.GetTemplateChild("time6") as Label;
            this.LbTime7 = this.GetTemplateChild("time7") as Label;
            this.Rt1 = this.GetTemplateChild("rect1") as Rectangle;
            this.Rt2 = this.GetTemplateChild("rect2") as Rectangle;
            this.Rt3 = this.GetTemplateChild("rect3") as Rectangle;
            this.Rt4 = this.GetTemplateChild("rect4") as Rectangle;
            this.Rt5 = this.GetTemplateChild("rect5") as Rectangle;
            this.Rt6 = this.GetTemplateChild("rect6") as Rectangle;
            this.Rt7 = this.GetTemplateChild("rect7") as Rectangle;
            RecSelection = this.GetTemplateChild("PART_Selection") as Rectangle;
            BackBorder = this.GetTemplateChild("TrackBackground") as Border;
            // Called here because the TickType callback fires only on a change, so with the
            // default 'S' TimeDic and the captions would otherwise never be filled.
            this.ChangeLabel(this);
            base.OnApplyTemplate();
        }
        Label LbTime1 { get; set; }
        Label LbTime2 { get; set; }
        Label LbTime3 { get; set; }
        Label LbTime4 { get; set; }
        Label LbTime5 { get; set; }
        Label LbTime6 { get; set; }
        Label LbTime7 { get; set; }
        Rectangle Rt1 { get; set; }
        Rectangle Rt2 { get; set; }
        Rectangle Rt3 { get; set; }
        Rectangle Rt4 { get; set; }
        Rectangle Rt5 { get; set; }
        Rectangle Rt6 { get; set; }
        Rectangle Rt7 { get; set; }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (this.TickType == 'F')
            {
                Rt6.Visibility = Visibility.Visible;
                Rt7.Visibility = Visibility.Visible;
                LbTime6.Visibility = Visibility.Visible;
                LbTime7.Visibility = Visibility.Visible;
                // The 'F' track spans 270 minutes, 135 before the gap between 11:30 and 13:01 and
                // 135 after it, so ticks sit at offsets 15 (9:30), 75 (10:30), 195 (14:00) and 255
                // (15:00); e.g. 540 px gives 2 px per minute and margins 30, 150, 390 and 510.
                double widthPerMinute = sizeInfo.NewSize.Width / 270;
                Rt2.Margin = new Thickness(widthPerMinute * 15, 0, 0, 0);
                Rt4.Margin = new Thickness(widthPerMinute * 75, 0, 0, 0);
                Rt6.Margin = new Thickness(widthPerMinute * 195, 0, 0, 0);
                Rt7.Margin = new Thickness(widthPerMinute * 255, 0, 0, 0);
                // Each label is measured and shifted left by half its width so its text centers on
                // its tick.
                LbTime2.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                LbTime2.Margin = new Thickness(widthPerMinute * 15 - LbTime2.ActualWidth / 2, 0, 0, 0);
                LbTime4.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                LbTime4.Margin = new Thickness(widthPerMinute * 75 - LbTime4.ActualWidth / 2, 0, 0, 0);
                LbTime6.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                LbTime6.Margin = new Thickness(widthPerMinute * 195 - LbTime6.ActualWidth / 2, 0, 0, 0);
                LbTime7.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                LbTime7.Margin = new Thickness(widthPerMinute * 255 - LbTime7.ActualWidth / 2, 0, 0, 0);
            }
            else
            {
                Rt6.Visibility = Visibility.Collapsed;
                Rt7.Visibility = Visibility.Collapsed;
                LbTime6.Visibility = Visibility.Collapsed;
                LbTime7.Visibility = Visibility.Collapsed;
                // The default track spans 240 minutes, so 10:30 (60 minutes in) falls at a quarter
                // of the width and 14:00 (180 minutes in) at three quarters; e.g. 400 px puts the
                // ticks at 100 and 300.
                Rt2.Margin = new Thickness(sizeInfo.NewSize.Width / 4, 0, 0, 0);
                Rt4.Margin = new Thickness(sizeInfo.NewSize.Width / 4*3, 0, 0, 0);
                LbTime2.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                LbTime2.Margin = new Thickness(sizeInfo.NewSize.Width / 4 - LbTime2.ActualWidth / 2, 0, 0, 0);
                LbTime4.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                LbTime4.Margin = new Thickness(sizeInfo.NewSize.Width / 4*3 - LbTime4.ActualWidth / 2, 0, 0, 0);
            }
            // Refreshes the selection rectangle at once, since its width comes from
            // BackBorder.ActualWidth and would otherwise wait for the next timer tick.
            this.UpdateUsableTime();
            base.OnRenderSizeChanged(sizeInfo);
        }

        #endregion

        #region 属性
        public Brush TicksBrush
        {
            get
            {
                return (Brush)GetValue(TicksBrushProperty);
            }
            set
            {
                SetValue(TicksBrushProperty, value);
            }
        }

        public LabelThumb ThumbBar
        {
            get
            {
                return (LabelThumb)GetValue(ThumbBarProperty);
            }
            set
            {
                SetValue(ThumbBarProperty, value);
            }
        }

        /// <summary>
        /// Only 'F' is special-cased; ChangeLabel and OnRenderSizeChanged treat every other char,
        /// including the default 'S', as the five-caption layout. Changing it rebuilds TimeDic
        /// through TickTypePropertyCallback.
        /// </summary>
        public char TickType
        {
            get
            {
                return (char)GetValue(TickTypeProperty);
            }
            set
            {
                SetValue(TickTypeProperty, value);
            }
        }

        #endregion

        #region 发生的事件

        private static void TickTypePropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimeSlider timeSlider = (TimeSlider)d;
            timeSlider.ChangeLabel(timeSlider);
        }

        #endregion
        /// <summary>
        /// Maps slider positions, starting at 1, to minutes of the current day; DateTime.Parse on a
        /// time-only string takes today's date, which is what lets the entries be compared with
        /// DateTime.Now.
        /// </summary>
        Dictionary<int, DateTime> TimeDic = new Dictionary<int, DateTime>();
        /// <summary>
        /// Rebuilds TimeDic and the captions from scratch, with keys running contiguously from 1 so
        /// Value, SelectionEnd and the scan in UpdateUsableTime can treat key and position as the
        /// same number.
        /// </summary>
        private void ChangeLabel(TimeSlider slider)
        {
            TimeDic.Clear();
            switch (this.TickType)
            {
                case 'F':
                    slider.Time1 = "9:15";
                    slider.Time2 = "9:30";
                    slider.Time4 = "10:30";
                    slider.Time3 = "11:30";
                    slider.Time6 = "14:00";
                    slider.Time7 = "15:00";
                    slider.Time5 = "15:15";
                    DateTime.Parse("9:15");
                    // 271 positions: keys 1 to 136 run 9:15 to 11:30 and keys 137 to 271 run 13:01
                    // to 15:15; e.g. key 136 is 9:15 plus 135 minutes, and key 137 is 13:01 plus
                    // (137 - 136 - 1) = 0.
                    for (int j = 1; j <= 271; j++)
                    {
                        if (j <= 136)
                        {
                            var date = DateTime.Parse("9:15");
                            TimeDic[j] = date.AddMinutes((j - 1));
                        }
                        else
                        {
                            var date = DateTime.Parse("13:01");
                            TimeDic[j] = date.AddMinutes((j - 136 - 1));
                        }
                    }
                    break;
                default:
                    slider.Time1 = "9:30";
                    slider.Time2 = "10:30";
                    slider.Time3 = "11:30";
                    slider.Time4 = "14:00";
                    slider.Time5 = "15:00";
                    // 241 positions: keys 1 to 121 run 9:30 to 11:30 and keys 122 to 241 run 13:01
                    // to 15:00; e.g. key 241 is 13:01 plus (241 - 121 - 1) = 119 minutes.
                    for (int j = 1; j <= 241; j++)
                    {
                        if (j <= 121)
                        {
                            var date = DateTime.Parse("9:30");
                            TimeDic[j] = date.AddMinutes((j - 1));
                        }
                        else
                        {
                            var date = DateTime.Parse("13:01");
                            TimeDic[j] = date.AddMinutes((j - 121 - 1));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Value is cut to an int (16.8 gives 16) to find its key, so the thumb label shows the
        /// minute at or below the thumb.
        /// </summary>
        void TimeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ThumbBar != null && TimeDic != null && TimeDic.Keys.Contains((int)Value))
            {
                ThumbBar.Label.Content = (TimeDic[((int)Value)]).ToShortTimeString();
            }
            // Setting Value here raises ValueChanged again with the clamped value, which rewrites
            // the label to the SelectionEnd time.
            if (Value> SelectionEnd)
            {
                Value = SelectionEnd;
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // SelectedTime binds two-way by default and changes only at release, not for every
            // position passed while dragging; Value has already been clamped, so the time is never
            // past SelectionEnd.
            int i = (int)Value;
            if (TimeDic.Keys.Contains((int)Value))
            {
                SelectedTime = TimeDic[i];
            }
            base.OnPreviewMouseLeftButtonUp(e);
        }

        public DateTime SelectedTime
        {
            get
            {
                return (DateTime)GetValue(SelectedTimeProperty);
            }
            set
            {
                SetValue(SelectedTimeProperty, value);
            }
        }

        public string Time1
        {
            get
            {
                return (string)GetValue(Time1Property);
            }
            set
            {
                SetValue(Time1Property, value);
            }
        }

        public string Time2
        {
            get
            {
                return (string)GetValue(Time2Property);
            }
            set
            {
                SetValue(Time2Property, value);
            }
        }

        public string Time3
        {
            get
            {
                return (string)GetValue(Time3Property);
            }
            set
            {
                SetValue(Time3Property, value);
            }
        }

        public string Time4
        {
            get
            {
                return (string)GetValue(Time4Property);
            }
            set
            {
                SetValue(Time4Property, value);
            }
        }

        public string Time5
        {
            get
            {
                return (string)GetValue(Time5Property);
            }
            set
            {
                SetValue(Time5Property, value);
            }
        }

        public string Time6
        {
            get
            {
                return (string)GetValue(Time6Property);
            }
            set
            {
                SetValue(Time6Property, value);
            }
        }

        public string Time7
        {
            get
            {
                return (string)GetValue(Time7Property);
            }
            set
            {
                SetValue(Time7Property, value);
            }
        }

        /// <summary>
        /// Moves the thumb to the latest usable position and publishes its time; while SelectionEnd
        /// is still 0 there is no key 0, so SelectedTime stays as it was.
        /// </summary>
        public void SetToLastUsable()
        {
            Value = SelectionEnd;
            int i = (int)Value;
            if (TimeDic.Keys.Contains((int)Value))
            {
                SelectedTime = TimeDic[i];
            }
        }

        /// <summary>
        /// Both key handlers mark the event handled before calling the Slider base, so handlers
        /// along the route that skip handled events see key presses as already consumed.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
            base.OnKeyDown(e);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
            base.OnPreviewKeyDown(e);
        }
    }
}
