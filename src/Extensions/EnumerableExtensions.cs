using System.Reactive.Linq;

namespace CyveLia.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Observes on the caller's synchronization context; without one the source is returned as it is.
        /// </summary>
        public static IObservable<T> ObserveOnCurrentSyncContext<T>(this IObservable<T> source)
            => SynchronizationContext.Current is { } context ? source.ObserveOn(context) : source;
    }
}
