/*
 * Restricts range deciders to numeric axes of double. SetTargetAxis rejects any other axis type,
 * so subclasses can read targetDoubleAxis as a typed view of the target.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using QuadeRia.Common.Utils;
using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    public abstract class DoubleAxisRangeDeciderBase : AxisRangeDeciderBase, IAxisRangeDecider
    {
        /// <summary>
        /// Null while no target axis is set.
        /// </summary>
        protected NumberRangeAxis<double> targetDoubleAxis
        {
            get { return _targetAxis as NumberRangeAxis<double>; }
        }
        public override void SetTargetAxis(AxisBase axis)
        {
            // The check runs before any event subscription, so a wrong axis type leaves the
            // decider unchanged and throws ArgumentException.
            if (axis is NumberRangeAxis<double>)
            {
                base.SetTargetAxis(axis);
            
            }
            else
                throw new ArgumentException("只接受NumberRangeAxis<double>类型的axis");
        }
        protected abstract override void updateTargetAxisRange();
    }
}
