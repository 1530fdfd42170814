/*
 * An ObservableCollection that adds many items while raising only one set of change notifications
 * instead of one per item. Both methods write straight into the backing Items list, which skips
 * the per-item InsertItem notifications. They then raise Count and "Item[]" property changes,
 * followed by a single Add collection change that lists every new item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SOLRELIO.Sys.Collections.ObjectModel
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public RangeObservableCollection()
            : base()
        {
        }
        public RangeObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }


        /// <summary>
        /// The input is copied to a list first, so a lazy sequence is enumerated only once. The Add
        /// event reports the old Count as the start index, which is where the new items begin. The
        /// cast works only while Items is a List&lt;T&gt;.
        /// </summary>
        public void AddRange(IEnumerable<T> collection) {
            var items = new List<T>(collection);
            var list = (List<T>)Items;
            int index = list.Count;
            list.AddRange(items);
            var eventArgs = new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                items,
                index
            );
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(eventArgs);
        }

        /// <summary>
        /// Clear raises its own Reset notification. The new items then arrive as one Add at index
        /// 0. An empty input leaves the collection empty but still raises an Add with no items.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection) {
            var items = new List<T>(collection);
            this.Clear();
            ((List<T>)Items).AddRange(items);
            var eventArgs = new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                items,
                0
            );
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(eventArgs);
        }
    }
}
