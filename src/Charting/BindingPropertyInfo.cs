using System.Reflection;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// The two properties a series reads from each item of one type: the dependent value and the
    /// independent value.
    /// </summary>
    public class BindingPropertyInfo
    {
        public PropertyInfo DependentProperty { get; set; }

        public PropertyInfo IndependentProperty { get; set; }
    }
}
