/*
 * A container for MaskedTextBoxes: a MaskedTextBox inside it writes its own Text into the
 * group's Text (MaskedTextBox.UpdateParentText).
 */
using System.Windows;
using System.Windows.Controls;

namespace QuadeRia.Controls
{
    public class GroupTextBox : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof (string),
                typeof (GroupTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
