/*
 * Reports when a serial device appears or disappears. A WMI event watcher calls OnEventArrived on
 * each matching event, and Start also queues one initial check on the thread pool. Each check
 * searches for the device's port number and stores it in lastPort under syncRoot. When presence
 * flips, it calls PresenceCallback with true or false. Start must be called before
 * GetLastDevicePort can return anything but -1.
 */
using System;
using System.Management;
using System.Threading;

internal sealed class DevicePresenceMonitor : IDisposable
{
    /// <summary>
    /// Serializes event handling, because WMI events and the initial thread-pool check can run at
    /// the same time.
    /// </summary>
    private object syncRoot = new object();
    /// <summary>
    /// -1 means no device port was found, either yet or on the last search.
    /// </summary>
    private int lastPort = -1;
    private bool connected;
    private bool disposed;
    public Action<bool> PresenceCallback;

    private ManagementEventWatcher watcher;

    public DevicePresenceMonitor()
    {
        // The event query text is resolved at run time. Each event it matches triggers a full port
        // search, not a reading of the event's data.
        var query = new WqlEventQuery(StringResolver.DecodeString(-951331016));
        this.watcher = new ManagementEventWatcher(query);
        this.watcher.EventArrived += new EventArrivedEventHandler(OnEventArrived);
    }

    public int GetLastDevicePort() => lastPort;

    /// <summary>
    /// Calling Dispose from the finalizer is harmless after an explicit Dispose, because the
    /// disposed flag makes the second call return at once.
    /// </summary>
    ~DevicePresenceMonitor() => this.Dispose();

    public void Dispose()
    {
        if (disposed)
            return;
        disposed = true;
        try
        {
            if (watcher != null)
            {
                // Stop and Dispose can throw on a watcher in a bad state. The empty catch keeps
                // disposal, including from the finalizer, from failing.
                watcher.Stop();
                watcher.Dispose();
                watcher = null;
            }
        }
        catch
        {
        }
    }

    public void Start()
    {
        if (!disposed)
        {
            this.watcher.Start();
            // Events arrive only on change, so this first check finds a device that was already
            // attached before Start.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Poll));
        }
    }

    private void OnEventArrived(object sender, EventArrivedEventArgs e)
    {
        if (disposed)
            return;
        lock (syncRoot)
        {
            // Checked again under the lock, because Dispose can set the flag while this call waits
            // for the lock.
            if (this.disposed)
                return;
            try
            {
                // The port is searched afresh rather than read from the event, since Poll passes
                // null for both arguments.
                var port = FindDevicePort();
                // Moving between two ports updates lastPort without a callback.
                if (lastPort != port)
                {
                    this.lastPort = port;
                    // Any port of 0 or more counts as connected. For example, going from port 3 to
                    // -1 sets con to false, and the callback runs only if connected was true.
                    var con = port >= 0;
                    if (this.connected != con)
                    {
                        this.connected = con;
                        if (PresenceCallback != null)
                            PresenceCallback(con);
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Returns the port of the first matching object, or -1. An object matches when one property
    /// contains a fixed token. Its port is then parsed from another property after a fixed prefix
    /// is removed. A missing property or an unparsable number throws inside the per-object try, and
    /// the search moves on to the next object.
    /// </summary>
    private static int FindDevicePort()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringResolver.DecodeString(-951332661), StringResolver.DecodeString(-951332646));
        try
        {
            using (ManagementObjectCollection results = searcher.Get())
            foreach (ManagementObject queryObj in results)
            {
                try
                {
                    string sDesc = queryObj[StringResolver.DecodeString(-951332735)] as string;
                    if (!sDesc.Contains(StringResolver.DecodeString(-951332717)))
                        continue;
                    sDesc = queryObj[StringResolver.DecodeString(-951332762)] as string;
                    return int.Parse(sDesc.Replace(StringResolver.DecodeString(-951331666), string.Empty));
                }
                catch
                {
                }
                finally
                {
                    // Each object is disposed whether it matched, was skipped or threw.
                    queryObj.Dispose();
                }
            }
        }
        finally
        {
            searcher.Dispose();
        }

        return -1;
    }

    /// <summary>
    /// Runs on a thread-pool thread and shares OnEventArrived's lock and disposal checks.
    /// </summary>
    private void Poll(object state)
    {
        OnEventArrived(null, null);
    }
}
