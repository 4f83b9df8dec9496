/*
 * Presents several lists as one concatenated, read-only sequence and relays their change events
 * with indexes in that sequence. ChildCollectionsCollectionChanged rebuilds the subscriptions
 * whenever the set of lists changes and raises a Reset; ChildCollectionChanged shifts a single
 * list's event by the counts of the lists before it. Enumeration is worked out afresh each time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// One read-only sequence over the collections in ChildCollections, in their order. A change
    /// in a child collection is raised again as CollectionChanged with its indexes moved past the
    /// children before it; a change to ChildCollections itself is raised as a Reset.
    /// </summary>
    public class AggregatedObservableCollection<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        // The children whose CollectionChanged is subscribed now.
        private readonly List<IList> _subscribed = new List<IList>();

        public AggregatedObservableCollection()
        {
            ChildCollections = new ObservableCollection<IList>();
            // Subscribing here is what lets lists added to ChildCollections later be picked up.
            ChildCollections.CollectionChanged += ChildCollectionsCollectionChanged;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableCollection<IList> ChildCollections { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            // Every item must be a T, or enumeration fails when it reaches that item.
            return ChildCollections.SelectMany(c => c.Cast<T>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ChildCollectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change to ChildCollections, whatever its action, drops all subscriptions and
            // subscribes the current lists afresh, so a removed list stops reporting.
            foreach (var child in _subscribed.OfType<INotifyCollectionChanged>())
            {
                child.CollectionChanged -= ChildCollectionChanged;
            }
            _subscribed.Clear();
            // Distinct keeps a list that appears twice from being subscribed twice and having each
            // change relayed twice; lists without change notification are still recorded.
            foreach (var child in ChildCollections.Distinct())
            {
                var notifying = child as INotifyCollectionChanged;
                if (notifying != null)
                {
                    notifying.CollectionChanged += ChildCollectionChanged;
                }
                _subscribed.Add(child);
            }
            // A Reset is raised because adding or removing a whole list moves the positions of the
            // items after it.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void ChildCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Example: with lists of 3 and 2 items, an item added at index 1 of the second list is
            // raised at index 4. If the sender appears more than once, its first place is used.
            int offset = 0;
            foreach (var child in ChildCollections)
            {
                if (child == sender)
                {
                    break;
                }
                offset += child.Count;
            }

            NotifyCollectionChangedEventArgs args;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args = new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, Shift(e.NewStartingIndex, offset));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args = new NotifyCollectionChangedEventArgs(e.Action, e.OldItems, Shift(e.OldStartingIndex, offset));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    args = new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.OldItems, Shift(e.NewStartingIndex, offset));
                    break;
                case NotifyCollectionChangedAction.Move:
                    args = new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, Shift(e.NewStartingIndex, offset), Shift(e.OldStartingIndex, offset));
                    break;
                // Reset, and any other action, is passed on as a plain Reset.
                default:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
            }
            OnCollectionChanged(args);
        }

        static int Shift(int index, int offset)
        {
            // A negative index means the position is unknown, so it stays -1 instead of being
            // shifted.
            return index < 0 ? -1 : index + offset;
        }

        void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }
    }
}
