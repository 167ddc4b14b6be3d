// The host's main thread: Android runs the app's UI work on one thread with a message loop; this
// thread does the same for the host, with a SynchronizationContext that posts to its queue.
using System.Collections.Concurrent;

namespace CyveLia.Host;

public sealed class MainThread : SynchronizationContext, IDisposable
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> m_queue = new();
    readonly Thread m_thread;

    public MainThread()
    {
        m_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        m_thread.Start();
    }

    public bool IsCurrent => Thread.CurrentThread == m_thread;

    public override void Post(SendOrPostCallback d, object state)
    {
        if (!m_queue.IsAddingCompleted)
        {
            m_queue.Add((d, state));
        }
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsCurrent)
        {
            d(state);
            return;
        }
        InvokeAsync(() => d(state)).GetAwaiter().GetResult();
    }

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>
    /// Runs the function on the main thread and gives its result.
    /// </summary>
    public Task<T> InvokeAsync<T>(Func<T> function)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(_ =>
        {
            try
            {
                done.SetResult(function());
            }
            catch (Exception e)
            {
                done.SetException(e);
            }
        }, null);
        return done.Task;
    }

    public Task InvokeAsync(Action action) => InvokeAsync(() => { action(); return true; });

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in m_queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"main thread: {e}");
            }
        }
    }

    public void Dispose() => m_queue.CompleteAdding();
}
