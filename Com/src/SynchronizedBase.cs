using System;
using System.Threading;

/// <summary>
/// Serializes derived-class work on one private lock object.
/// </summary>
internal abstract class SynchronizedBase
{
    private object syncRoot = new object();

    protected SynchronizedBase() { }

    protected void RunSynchronized(Action x)
    {
        Exception ex = this.InvokeSynchronized(x);
        if (ex != null)
            throw ex;
    }

    /// <summary>
    /// Runs the action under the lock and returns its exception instead of throwing. Returns null
    /// on success.
    /// </summary>
    protected Exception InvokeSynchronized(Action a)
    {
        Monitor.Enter(syncRoot);
        try
        {
            a();
            return null;
        }
        catch (Exception e)
        {
            return e;
        }
        finally
        {
            Monitor.Exit(syncRoot);
        }
    }
}
