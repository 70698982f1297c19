/*
 * Gives subclasses one private lock per instance. InvokeSynchronized runs an action while holding
 * it and returns any exception instead of throwing it, and RunSynchronized rethrows that exception
 * to the caller.
 */
using System;
using System.Threading;

internal abstract class SynchronizedBase
{
    private object syncRoot = new object();

    protected SynchronizedBase() { }

    /// <summary>
    /// Used where the caller should see the failure directly, as in FileSession.Open.
    /// </summary>
    protected void RunSynchronized(Action action)
    {
        Exception ex = this.InvokeSynchronized(action);
        if (ex != null)
            throw ex;
    }

    /// <summary>
    /// Returns null on success. The lock is released in finally whether the action succeeds or
    /// throws.
    /// </summary>
    protected Exception InvokeSynchronized(Action action)
    {
        Monitor.Enter(syncRoot);
        try
        {
            action();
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
