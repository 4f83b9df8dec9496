/*
 * Refuses duplicates by throwing InvalidOperationException from the two overrides through which
 * ObservableCollection adds or replaces items, before the list changes or any change event is
 * raised.
 */
using System;
using System.Collections.ObjectModel;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// An ObservableCollection that refuses an item it already holds.
    /// </summary>
    public class UniqueObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            if (Contains(item))
            {
                throw new InvalidOperationException("The collection already holds this item.");
            }
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            int existing = IndexOf(item);
            // Putting an item back at its own index is allowed: with [a, b], setting index 0 to a
            // passes, but setting it to b throws.
            if (existing >= 0 && existing != index)
            {
                throw new InvalidOperationException("The collection already holds this item.");
            }
            base.SetItem(index, item);
        }
    }
}
