/*
 * Hosts axes, grid lines and series in a templated chart whose "ChartArea" template part is an
 * EdgePanel. The three unique collections are merged into one aggregated collection, and a list
 * adapter copies it into the panel's children once the template is applied. Before that, items
 * added to the aggregate become logical children of the chart itself. Axes added to the Axes
 * collection are docked to a panel edge that matches their Location, told which chart hosts them,
 * and docked again whenever their location changes. The position properties such as TopAxis search
 * the axes collection for the first axis at that location.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    [TemplatePart(Name = "ChartArea", Type = typeof(EdgePanel))]
    public class Chart : Control
    {
        static Chart()
        {
            // Setting the focus visual style to null means no focus rectangle is drawn around the
            // chart.
            FocusVisualStyleProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(null));
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(true));
            // With hit testing off by default, the chart does not take mouse hits itself.
            IsHitTestVisibleProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(false));
            // Points the default style lookup at Chart, so a theme style keyed on this type
            // supplies the template that holds the ChartArea part.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(typeof(Chart)));
        }

        /// <summary>
        /// Has its source set in the constructor and its target list set in OnApplyTemplate; it
        /// fills the panel only after both are set.
        /// </summary>
        ObservableCollectionListAdapter<UIElement> _chartAreaChildrenListAdapter = new ObservableCollectionListAdapter<UIElement>();

        public Chart()
        {
            _series = new UniqueObservableCollection<ISeries>();
            // The change handler is hooked before the collection is stored or exposed, so every
            // axis ever added goes through AxesCollectionChanged.
            UniqueObservableCollection<AxisBase> axes = new UniqueObservableCollection<AxisBase>();
            axes.CollectionChanged += AxesCollectionChanged;
            _axes = axes;
            _gridLines = new UniqueObservableCollection<ChartGridLines>();
            ChartAreaChildren = new AggregatedObservableCollection<UIElement>();
            ChartAreaChildren.CollectionChanged += ChartAreaChildren_CollectionChanged;
            // Axes, grid lines and series are registered with the aggregate in this order.
            ChartAreaChildren.ChildCollections.Add(_axes);
            ChartAreaChildren.ChildCollections.Add(_gridLines);
            ChartAreaChildren.ChildCollections.Add(_series);

            // The source is bound now, but the target is the panel's children, which exist only
            // after the template is applied.
            _chartAreaChildrenListAdapter.Collection = ChartAreaChildren;
        }

        /// <summary>
        /// Handles logical-tree bookkeeping for the merged collection. While no chart area exists,
        /// new elements are made logical children of the chart so they stay in its logical tree;
        /// once the panel exists, the panel holds them instead. Removed elements are detached as
        /// logical children in both states.
        /// </summary>
        void ChartAreaChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && ChartArea == null)
            {
                foreach (var item in e.NewItems)
                {
                    AddLogicalChild(item);
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    RemoveLogicalChild(item);
                }
            }
        }

        public override void OnApplyTemplate()
        {
            // Runs again if the template is re-applied. The old panel's children are cleared so
            // the same elements can be placed into the new panel, because a UIElement can have
            // only one visual parent.
            base.OnApplyTemplate();
            if (ChartArea != null)
            {
                ChartArea.Children.Clear();
            }
            ChartArea = GetTemplateChild("ChartArea") as EdgePanel;
            if (ChartArea != null)
            {
                // The chart gives up logical ownership before the adapter fills the panel, so each
                // element can become a child of the panel.
                foreach (var item in ChartAreaChildren)
                {
                    RemoveLogicalChild(item);
                }
                _chartAreaChildrenListAdapter.TargetList = ChartArea.Children;
                _chartAreaChildrenListAdapter.Populate();
            }
        }

        /// <summary>
        /// Only AxisBase items are handled. Each new axis is docked and subscribed first, and only
        /// then gets HostingChart. A removed axis only loses its location subscription.
        /// </summary>
        void AxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<AxisBase>())
                {
                    AddAxisToChartArea(item);
                    item.HostingChart = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.OfType<AxisBase>())
                {
                    RemoveAxisFromChartArea(item);
                }
            }
        }

        /// <summary>
        /// Docks the axis now and keeps it docked correctly when its Location later changes.
        /// </summary>
        void AddAxisToChartArea(AxisBase axis)
        {
            SetEdge(axis);
            axis.LocationChanged += axis_LocationChanged;
        }

        void axis_LocationChanged(object sender, RoutedPropertyChangedEventArgs<AxisLocation> e)
        {
            AxisBase axis = (AxisBase) sender;
            SetEdge(axis);
        }

        void RemoveAxisFromChartArea(AxisBase axis)
        {
            axis.LocationChanged -= axis_LocationChanged;
        }

        /// <summary>
        /// Maps each AxisLocation to the EdgePanel edge with the same name. Any other location
        /// value leaves the axis's attached edge as it was.
        /// </summary>
        static void SetEdge(AxisBase axis)
        {
            switch (axis.Location)
            {
                case AxisLocation.Bottom:
                    EdgePanel.SetEdge(axis, Edge.Bottom);
                    break;
                case AxisLocation.Top:
                    EdgePanel.SetEdge(axis, Edge.Top);
                    break;
                case AxisLocation.Left:
                    EdgePanel.SetEdge(axis, Edge.Left);
                    break;
                case AxisLocation.Right:
                    EdgePanel.SetEdge(axis, Edge.Right);
                    break;
            }
        }

        private AggregatedObservableCollection<UIElement> ChartAreaChildren
        {
            get;
            set;
        }
        private EdgePanel ChartArea
        {
            get;
            set;
        }


        /// <summary>
        /// Returns 0 before the template has produced the panel. Because it reads ActualHeight, it
        /// also stays 0 until the panel has been through layout.
        /// </summary>
        public double ChartAreaHeight
        {
            get
            {
                if (ChartArea != null)
                {
                    return ChartArea.ActualHeight;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double ChartAreaWidth
        {
            get
            {
                if (ChartArea != null)
                {
                    return ChartArea.ActualWidth;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the first axis at the location in collection order, or null if there is none.
        /// For example, if two axes are both at Left, LeftAxis returns the one added first.
        /// </summary>
        AxisBase getAxisOnLocation(AxisLocation location)
        {
            if (Axes == null)
            {
                return null;
            }
            else
            {
                return Axes.Where(a => a.Location == location).FirstOrDefault();
            }
        }
        public AxisBase TopAxis
        {
            get
            {
                return getAxisOnLocation(AxisLocation.Top);
            }
        }
        public AxisBase BottomAxis
        {
            get
            {
                return getAxisOnLocation(AxisLocation.Bottom);
            }
        }
        public AxisBase LeftAxis
        {
            get
            {
                return getAxisOnLocation(AxisLocation.Left);
            }
        }
        public AxisBase RightAxis
        {
            get
            {
                return getAxisOnLocation(AxisLocation.Right);
            }
        }
              
        Collection<AxisBase> _axes;
        /// <summary>
        /// Getter-only in effect. XAML collection syntax adds items through the getter, while
        /// replacing the collection would bypass the change handler and the aggregate, so the
        /// setter throws.
        /// </summary>
        public Collection<AxisBase> Axes
        {
            get
            {
                return _axes;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        Collection<ISeries> _series;
        public Collection<ISeries> Series
        {
            get
            {
                return _series;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        Collection<ChartGridLines> _gridLines;
        public Collection<ChartGridLines> GridLines
        {
            get
            {
                return _gridLines;
            }
            set
            {
                throw new NotSupportedException();
            }
        }                
    }
}
