// Stand-in for CommonUtils.Collections (the maker's private library).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CommonUtils.Collections
{
    /// <summary>An ObservableCollection that also reports a change of an item's property as a Replace of that item.</summary>
    public class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
        {
        }

        public TrulyObservableCollection(IEnumerable<T> items) : base(items)
        {
            foreach (var item in this)
                item.PropertyChanged += ItemOnPropertyChanged;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
                return; // ClearItems unsubscribes and raises it itself
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    item.PropertyChanged -= ItemOnPropertyChanged;
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                    item.PropertyChanged += ItemOnPropertyChanged;
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.PropertyChanged -= ItemOnPropertyChanged;
            base.ClearItems();
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = IndexOf((T)sender);
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
        }
    }

    public static class CollectionExtensions
    {
        public static bool SafeSequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer)
        {
            if (first == null || second == null)
                return first == null && second == null;
            return first.SequenceEqual(second, comparer);
        }

        public static bool CanMoveItemUp<T>(this IList<T> list, T item)
        {
            return list != null && list.IndexOf(item) > 0;
        }

        public static bool CanMoveItemDown<T>(this IList<T> list, T item)
        {
            if (list == null) return false;
            var index = list.IndexOf(item);
            return index >= 0 && index < list.Count - 1;
        }

        public static T MoveItemUp<T>(this IList<T> list, T item)
        {
            if (list.CanMoveItemUp(item)) MoveItem(list, list.IndexOf(item), -1);
            return item;
        }

        public static T MoveItemDown<T>(this IList<T> list, T item)
        {
            if (list.CanMoveItemDown(item)) MoveItem(list, list.IndexOf(item), 1);
            return item;
        }

        private static void MoveItem<T>(IList<T> list, int index, int shift)
        {
            if (list is ObservableCollection<T> observable)
            {
                observable.Move(index, index + shift);
                return;
            }
            var item = list[index];
            list.RemoveAt(index);
            list.Insert(index + shift, item);
        }
    }
}
