/*
 * An axis that only draws its line. Both mappings throw NotSupportedException, so its sliding
 * label works only through a DependentAxis.
 */
using System;

namespace QuadeRia.Controls.Charting
{
  public  class BlankAxis: AxisBase
    {
      #region Overrides of AxisBase

      public override IComparable GetValueAtPosition(Double position)
      {
          throw new NotSupportedException();
      }

      public override double GetPositionByValue(IComparable value)
      {
          throw new NotSupportedException();
      }

      #endregion
    }
}
