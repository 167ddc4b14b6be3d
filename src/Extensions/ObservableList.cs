using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CyveLia.Extensions
{
    public interface IObservableList<T> : IList<T>, INotifyCollectionChanged
    {
    }

    /// <summary>
    /// An observable collection that can also find the index of the first item matching a predicate.
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>, IObservableList<T>
    {
        /// <summary>
        /// Returns -1 when no item matches.
        /// </summary>
        public int FindIndex(Predicate<T> match)
        {
            for (var i = 0; i < Count; i++)
            {
                if (match(this[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
