using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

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


        public void AddRange(IEnumerable<T> collection) {
            var list = (List<T>)Items;
            int index = list.Count;
            list.AddRange(collection);
            var eventArgs = new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                new List<T>(collection),
                index
            );
            OnCollectionChanged(eventArgs);
        }

        public void ReplaceRange(IEnumerable<T> collection) {
            this.Clear();
            ((List<T>)Items).AddRange(collection);
            var eventArgs = new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                new List<T>(collection),
                0
            );
            OnCollectionChanged(eventArgs);
        }
    }
}
