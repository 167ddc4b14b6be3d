// Stand-in for the MessagingCenter that MAUI 10 made internal: a public one in another assembly, which wins for callers.
using System.Reflection;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Passes messages between objects that do not know each other. A message reaches the subscriptions with
/// the same text, the same sender type and the same argument type (none for a message without one), as
/// written at the call sites. Subscribers are held weakly: one that has been collected gets nothing.
/// </summary>
public static class MessagingCenter
{
    private static readonly object s_lock = new();
    private static readonly List<Subscription> s_subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback)
        where TSender : class
    {
        Add(subscriber, message, typeof(TSender), null, callback);
    }

    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback)
        where TSender : class
    {
        Add(subscriber, message, typeof(TSender), typeof(TArgs), callback);
    }

    public static void Unsubscribe<TSender, TArgs>(object subscriber, string message)
        where TSender : class
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        lock (s_lock)
        {
            s_subscriptions.RemoveAll(s => s.Matches(message, typeof(TSender), typeof(TArgs))
                && (!s.Subscriber.TryGetTarget(out object target) || ReferenceEquals(target, subscriber)));
        }
    }

    public static void Send<TSender>(TSender sender, string message)
        where TSender : class
    {
        ArgumentNullException.ThrowIfNull(sender);
        foreach (var (subscription, target) in Find(message, typeof(TSender), null))
        {
            subscription.GetCallback<Action<TSender>>(target)(sender);
        }
    }

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args)
        where TSender : class
    {
        ArgumentNullException.ThrowIfNull(sender);
        foreach (var (subscription, target) in Find(message, typeof(TSender), typeof(TArgs)))
        {
            subscription.GetCallback<Action<TSender, TArgs>>(target)(sender, args);
        }
    }

    private static void Add(object subscriber, string message, Type senderType, Type argsType, Delegate callback)
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(message);
        ArgumentNullException.ThrowIfNull(callback);
        lock (s_lock)
        {
            s_subscriptions.Add(new Subscription(subscriber, message, senderType, argsType, callback));
        }
    }

    /// <summary>
    /// The live subscriptions for a message, with their subscribers; collected subscribers are dropped.
    /// The list is copied so that callbacks may subscribe or unsubscribe.
    /// </summary>
    private static List<(Subscription, object)> Find(string message, Type senderType, Type argsType)
    {
        ArgumentNullException.ThrowIfNull(message);
        var found = new List<(Subscription, object)>();
        lock (s_lock)
        {
            s_subscriptions.RemoveAll(s => !s.Subscriber.TryGetTarget(out _));
            foreach (var subscription in s_subscriptions)
            {
                if (subscription.Matches(message, senderType, argsType)
                    && subscription.Subscriber.TryGetTarget(out object target))
                {
                    found.Add((subscription, target));
                }
            }
        }

        return found;
    }

    private sealed class Subscription
    {
        private readonly string m_message;
        private readonly Type m_senderType;
        private readonly Type m_argsType;
        // A callback that is a method of the subscriber is kept as its method alone, so that the
        // subscription does not keep the subscriber alive; any other callback is kept as it is.
        private readonly MethodInfo m_subscriberMethod;
        private readonly Delegate m_callback;

        public Subscription(object subscriber, string message, Type senderType, Type argsType, Delegate callback)
        {
            Subscriber = new WeakReference<object>(subscriber);
            m_message = message;
            m_senderType = senderType;
            m_argsType = argsType;
            if (ReferenceEquals(callback.Target, subscriber))
            {
                m_subscriberMethod = callback.Method;
            }
            else
            {
                m_callback = callback;
            }
        }

        public WeakReference<object> Subscriber { get; }

        public bool Matches(string message, Type senderType, Type argsType)
        {
            return m_message == message && m_senderType == senderType && m_argsType == argsType;
        }

        public T GetCallback<T>(object subscriber) where T : Delegate
        {
            return m_subscriberMethod is null
                ? (T)m_callback
                : (T)Delegate.CreateDelegate(typeof(T), subscriber, m_subscriberMethod);
        }
    }
}
