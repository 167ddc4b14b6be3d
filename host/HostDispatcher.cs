// The dispatcher the platform gives MAUI on a device: here it posts to the host's main thread.
using Microsoft.Maui.Dispatching;

namespace CyveLia.Host;

public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    readonly MainThread m_mainThread;

    public HostDispatcher(MainThread mainThread) => m_mainThread = mainThread;

    /// <summary>
    /// True on every thread except the host's main thread, including pool threads and timer
    /// callbacks.
    /// </summary>
    public bool IsDispatchRequired => !m_mainThread.IsCurrent;

    /// <summary>
    /// One dispatcher serves every thread, so callers on any thread post to the same main thread.
    /// </summary>
    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        // Always queued, even when called on the main thread, so the action never runs inline.
        // After MainThread.Dispose the post is dropped, yet true is still returned.
        m_mainThread.Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        // The wait runs on the thread pool and only then queues the action. The delay counts from
        // this call, not from when the action finally runs.
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    sealed class Timer : IDispatcherTimer
    {
        readonly HostDispatcher m_dispatcher;
        System.Threading.Timer m_timer;

        public Timer(HostDispatcher dispatcher) => m_dispatcher = dispatcher;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => m_timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            // Stopping first means a second Start replaces the running timer instead of leaving
            // the old one still firing.
            Stop();
            // The first tick comes after Interval, then one every Interval if repeating. The
            // callback runs on the pool and hands OnTick to the main thread.
            m_timer = new System.Threading.Timer(_ => m_dispatcher.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            m_timer?.Dispose();
            m_timer = null;
        }

        void OnTick()
        {
            // A one-shot timer stops before it raises Tick, so IsRunning is already false inside
            // the handlers.
            if (!IsRepeating)
            {
                Stop();
            }
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
