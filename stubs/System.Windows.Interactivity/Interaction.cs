// Small replacement for Blend's System.Windows.Interactivity: only what this repository's callers use.
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The attached Interaction.Behaviors collection. XAML reaches it through GetBehaviors and adds
    /// to the collection that returns, which attaches each behaviour to the element.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than "Behaviors" so that XAML goes through GetBehaviors,
        // which creates the collection, instead of reading the still empty property itself.
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors",
                typeof(BehaviorCollection),
                typeof(Interaction),
                new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldBehaviors = e.OldValue as BehaviorCollection;
            var newBehaviors = e.NewValue as BehaviorCollection;
            if (oldBehaviors != null)
            {
                oldBehaviors.Detach();
            }
            if (newBehaviors != null)
            {
                newBehaviors.Attach(d);
            }
        }
    }
}
