/*
 * Extends ComboBox with an empty first entry that clears the selection. Callers assign Source. Its
 * change handler places a leading null ahead of those items in a composite collection and makes
 * that collection the ItemsSource. A template selector set in the constructor draws the null entry
 * with NullDataTemplate and every other item with NormalDataTemplate. The null entry's container
 * is wired so that a left click on it sets SelectedItem to null.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace QuadeRia.Controls
{
    public class NullableComboBox : ComboBox
    {
        /// <summary>
        /// Shared by all instances and built once from inline XAML that holds a single empty
        /// TextBlock, so by default the null entry shows as a blank row.
        /// </summary>
        private static readonly DataTemplate DefaultNullDataTemplate;

        public static readonly DependencyProperty NullDataTemplateProperty = DependencyProperty.Register(
            "NullDataTemplate", typeof(DataTemplate), typeof(NullableComboBox),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty NormalDataTemplateProperty = DependencyProperty.Register(
            "NormalDataTemplate", typeof(DataTemplate), typeof(NullableComboBox),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Changing this property rebuilds ItemsSource through OnSourceChanged, so assigning
        /// ItemsSource directly bypasses the null entry.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(IEnumerable), typeof(NullableComboBox),
            new UIPropertyMetadata(null, OnSourceChanged));

        #region Constructors

        static NullableComboBox()
        {
            DefaultNullDataTemplate =
                (DataTemplate)
                XamlReader.Load(System.Xml.XmlReader.Create(new System.IO.StringReader
                ("<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'" +
                  " xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'" +
                  " DataType=\"{x:Type ComboBoxItem}\">" +
                  "<TextBlock />" +
                 "</DataTemplate>")));
        }

        public NullableComboBox()
        {
            // This is a local value, so it takes precedence over any style setter for
            // NullDataTemplate.
            NullDataTemplate = DefaultNullDataTemplate;
            // The selector keeps a reference to this control and reads both template properties
            // each time it runs, so items generated after a template change pick up the new
            // template.
            ItemTemplateSelector = new NullableComboBoxDataTemplateSelector(this);
        }

        #endregion

        #region Properties

        public DataTemplate NullDataTemplate
        {
            get { return (DataTemplate)GetValue(NullDataTemplateProperty); }
            set { SetValue(NullDataTemplateProperty, value); }
        }

        public DataTemplate NormalDataTemplate
        {
            get { return (DataTemplate)GetValue(NormalDataTemplateProperty); }
            set { SetValue(NormalDataTemplateProperty, value); }
        }

        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        #endregion

        #region Private Methods

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableComboBox ncb = d as NullableComboBox;
            if (ncb == null)
                return;

            // A fresh collection is built on every change, with null first, so the empty choice is
            // always item 0 ahead of the caller's items.
            CompositeCollection cc = new CompositeCollection();
            cc.Clear();
            cc.Add(null);

            IEnumerable ie = e.NewValue as IEnumerable;
            // CollectionContainer lets the composite collection show Source's items after the null
            // entry without copying them; a null Source leaves only the null entry.
            if (ie != null)
                cc.Add(new CollectionContainer { Collection = ie });
            ncb.ItemsSource = cc;
        }

        #endregion

        #region Protected Methods

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            // Only the container of the null entry gets the click handler, so real items keep the
            // normal ComboBox selection behaviour.
            if (item != null)
                return;

            ContentControl cc = element as ContentControl;
            if (cc != null)
                cc.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        #endregion

        /// <summary>
        /// This handler runs in the tunneling preview phase, so the selection is cleared before the
        /// item's own mouse handling runs.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            SelectedItem = null;
        }
    }
}
