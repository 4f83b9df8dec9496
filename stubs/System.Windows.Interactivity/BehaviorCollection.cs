// Small replacement for Blend's System.Windows.Interactivity: only what this repository's callers use.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The behaviours of one object: a behaviour is attached to that object when it is added and
    /// detached when it is removed.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        // What is attached now, so a Clear (which reports no old items) can still detach them.
        private readonly List<Behavior> _attached = new List<Behavior>();

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private DependencyObject AssociatedObject { get; set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            foreach (Behavior behavior in this)
            {
                AttachOne(behavior);
            }
        }

        internal void Detach()
        {
            foreach (Behavior behavior in _attached.ToArray())
            {
                DetachOne(behavior);
            }
            AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }
            foreach (Behavior behavior in _attached.ToArray())
            {
                if (!Contains(behavior))
                {
                    DetachOne(behavior);
                }
            }
            foreach (Behavior behavior in this)
            {
                AttachOne(behavior);
            }
        }

        private void AttachOne(Behavior behavior)
        {
            if (AssociatedObject == null || _attached.Contains(behavior))
            {
                return;
            }
            behavior.Attach(AssociatedObject);
            _attached.Add(behavior);
        }

        private void DetachOne(Behavior behavior)
        {
            behavior.Detach();
            _attached.Remove(behavior);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
