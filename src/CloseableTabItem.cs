/*
 * A tab item whose template may contain a button named PART_Close. Clicking that button raises the
 * bubbling CloseTab routed event from the tab, so any ancestor can handle closing it. The tab also
 * carries IsWarning and Page values.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuadeRia.Controls
{
    public class CloseableTabItem : TabItem
    {
        /// <summary>
        /// Bubble routing means a handler on the tab control or on any other ancestor receives
        /// CloseTab with this tab as the source.
        /// </summary>
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
            "CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseableTabItem));
        /// <summary>
        /// Both properties are registered as attached with TabItem as owner, so they can also be
        /// set on ordinary TabItem elements.
        /// </summary>
        public static readonly DependencyProperty IsWarningProperty = DependencyProperty.RegisterAttached("IsWarning", typeof(bool), typeof(TabItem), new PropertyMetadata());
        public static readonly DependencyProperty PageProperty = DependencyProperty.RegisterAttached("Page", typeof(Page), typeof(TabItem), new PropertyMetadata());

        static CloseableTabItem()
        {
            // Makes WPF look up a style keyed by this type rather than TabItem's style, which is
            // where PART_Close would come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseableTabItem), new FrameworkPropertyMetadata(typeof(CloseableTabItem)));
        }

        public event RoutedEventHandler CloseTab
        {
            add { AddHandler(CloseTabEvent, value); }
            remove { RemoveHandler(CloseTabEvent, value); }
        }

        public bool IsWarning
        {
            get { return (bool)GetValue(IsWarningProperty); }
            set { SetValue(IsWarningProperty, value); }
        }

        public Page Page
        {
            get { return (Page)GetValue(PageProperty); }
            set { SetValue(PageProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no Button named PART_Close, nothing is wired and CloseTab is
            // never raised.
            var button = GetTemplateChild("PART_Close") as Button;
            if (button != null) button.Click += closeButton_Click;
        }

        void closeButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
        }

    }
}
