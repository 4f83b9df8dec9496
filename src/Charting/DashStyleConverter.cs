/*
 * Lets a dash style be written as text. The five named styles map to the shared DashStyles
 * instances. Any other string is read as a list of numbers that becomes the dash array, with an
 * offset of 0. A string with neither a name nor a number goes to the base converter, which throws.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace QuadeRia.Controls.Charting
{
    public class DashStyleConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Compares only the type name.
            if (sourceType.Name == "String")
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string text = (string)value;
                switch (text)
                {
                    case "Dash":
                        return DashStyles.Dash;
                    case "DashDot":
                        return DashStyles.DashDot;
                    case "DashDotDot":
                        return DashStyles.DashDotDot;
                    case "Dot":
                        return DashStyles.Dot;
                    case "Solid":
                        return DashStyles.Solid;
                }

                // Matches unsigned decimal numbers, with any characters as separators. For
                // example, "4 2.5" becomes dashes [4, 2.5], and a minus sign is ignored, so "-3"
                // becomes 3.
                string pattern = @"\b[0-9]*\.?[0-9]+\b";
                MatchCollection mc = Regex.Matches(text, pattern);
                if (mc.Count > 0)
                {
                    List<double> dashes = new List<double>();
                    foreach (var item in mc)
                    {
                        // Invariant culture means "." is always the decimal separator, whatever
                        // the current culture is.
                        dashes.Add(double.Parse(item.ToString(), CultureInfo.InvariantCulture));
                    }

                    return new DashStyle(dashes, 0);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
