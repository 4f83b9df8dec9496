// Small replacement for Blend's System.Windows.Interactivity: only what this repository's callers use.
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of behaviour that is attached to one object at a time. It is a Freezable so that,
    /// once in an Interaction.Behaviors collection, its bindings see the element's data context and
    /// names.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        private DependencyObject _associatedObject;

        protected DependencyObject AssociatedObject
        {
            get { return _associatedObject; }
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            _associatedObject = dependencyObject;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            _associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// A behaviour for objects of type T; AssociatedObject is the object it is attached to.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
