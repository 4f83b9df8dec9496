/*
 * Picks the item template for NullableComboBox. The null entry gets the owner's NullDataTemplate
 * and every other item gets its NormalDataTemplate, both read from the owner on each call.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuadeRia.Controls
{
    internal class NullableComboBoxDataTemplateSelector : DataTemplateSelector
    {
        private readonly NullableComboBox _nullableComboBox;

        public NullableComboBoxDataTemplateSelector(NullableComboBox cb)
        {
            _nullableComboBox = cb;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item == null ? _nullableComboBox.NullDataTemplate : _nullableComboBox.NormalDataTemplate;
        }
    }
}
