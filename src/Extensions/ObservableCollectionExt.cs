using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CyveLia.Extensions
{
    /// <summary>
    /// An observable collection that also relays each item's PropertyChanged through OnItemModified,
    /// with the item as sender. Items are hooked when added or set and unhooked when removed or cleared.
    /// </summary>
    public class ObservableCollectionExt<T> : ObservableCollection<T>
    {
        public event PropertyChangedEventHandler OnItemModified;

        protected override void InsertItem(int index, T item)
        {
            Hook(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Unhook(this[index]);
            Hook(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Unhook(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Unhook(item);
            }
            base.ClearItems();
        }

        void Hook(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnItemPropertyChanged;
            }
        }

        void Unhook(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) => OnItemModified?.Invoke(sender, e);
    }
}
