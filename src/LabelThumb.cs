/*
 * Thumb that exposes the Label named "myLabel" from its template, found when the template is
 * applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuadeRia.Controls
{
    public class LabelThumb : Thumb
    {
        public override void OnApplyTemplate()
        {
            Label = GetTemplateChild("myLabel") as Label;
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Stays null until a template has been applied, or if the template has no Label with that
        /// name.
        /// </summary>
        public Label Label { get; set; } 
    }
}
