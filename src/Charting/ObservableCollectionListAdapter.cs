/*
 * Mirrors an enumerable into an IList: Populate copies it in full, and after that each collection
 * change is replayed on the list, with Reset falling back to Populate. Assigning Collection moves
 * the event subscription but copies nothing, so Populate must be called once after Collection and
 * TargetList are set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// Keeps TargetList (a panel's Children, say) in step with Collection: Populate() fills it
    /// with the collection's items, and each later change of the collection is made on it too.
    /// </summary>
    public class ObservableCollectionListAdapter<T>
    {
        private IEnumerable<T> _collection;

        public IEnumerable<T> Collection
        {
            get { return _collection; }
            set
            {
                // Unsubscribing from the old collection keeps its later changes from reaching the
                // list.
                var oldNotifying = _collection as INotifyCollectionChanged;
                if (oldNotifying != null)
                {
                    oldNotifying.CollectionChanged -= CollectionCollectionChanged;
                }
                _collection = value;
                var newNotifying = _collection as INotifyCollectionChanged;
                if (newNotifying != null)
                {
                    newNotifying.CollectionChanged += CollectionCollectionChanged;
                }
            }
        }

        public IList TargetList { get; set; }

        public void Populate()
        {
            if (TargetList == null)
            {
                return;
            }
            // Clearing first leaves the list holding just the collection's items; a null
            // collection leaves it empty.
            TargetList.Clear();
            if (Collection != null)
            {
                foreach (T item in Collection)
                {
                    TargetList.Add(item);
                }
            }
        }

        void CollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (TargetList == null)
            {
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Populate();
                return;
            }
            // Replace and Move come as their old items removed and their new items inserted.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    // Items are removed by equality, not by index, so with duplicates the first
                    // equal item goes.
                    TargetList.Remove(item);
                }
            }
            if (e.NewItems != null)
            {
                // New items go in one after another from NewStartingIndex; an unknown (-1) or too
                // large index appends. Example: moving X from index 0 to 2 removes X, then inserts
                // it at 2 in the shortened list.
                int index = e.NewStartingIndex;
                foreach (var item in e.NewItems)
                {
                    if (index < 0 || index > TargetList.Count)
                    {
                        TargetList.Add(item);
                    }
                    else
                    {
                        TargetList.Insert(index++, item);
                    }
                }
            }
        }
    }
}
