/*
 * Keeps a single working file in a store directory and moves it over a serial link through the
 * base class. RequestReceive and RequestSend build a SessionState, and StartSession fills in its
 * line settings from AppSettings or from the presence monitor's last port. BeginTransfer then runs
 * the transfer on a worker thread. A received file comes back through OnFileReceived into
 * StoreFile, which copies it into the store and deletes every other file there; Open does the same
 * for a local file. Status, progress and transfer updates go to the listener delegates, and device
 * presence changes go to PresenceChanged.
 */
using System;
using System.Runtime.CompilerServices;
using WCSC.Commdrv;
using IO = System.IO;

/// <summary>
/// Callback types for the three listener chains, which FileSession invokes on the transfer worker
/// thread.
/// </summary>
internal delegate void SessionAction(SessionState state);
internal delegate void SessionProgressHandler(int percent);
internal delegate void SessionStatusHandler(string status);

internal sealed class FileSession : SerialTransferBase, IDisposable
{
    /// <summary>
    /// Receives the monitor's presence changes on the monitor's thread. It is null-checked before
    /// each call.
    /// </summary>
    public Action<bool> PresenceChanged;

    private SessionAction transferListeners;
    private SessionProgressHandler progressListeners;
    private SessionStatusHandler statusListeners;

    /// <summary>
    /// The store directory is fixed at construction from a path resolved through AppSettings.
    /// </summary>
    private readonly string storeDirectory;
    private string fileName;
    /// <summary>
    /// True only after a serial download has stored the file. Open and SaveAs both set it to false.
    /// </summary>
    private bool fileReceived;

    private DevicePresenceMonitor presenceMonitor;

    /// <summary>
    /// The resolved name is passed to the base constructor, which appends it to the temp directory
    /// prefix.
    /// </summary>
    public FileSession() : base(StringResolver.DecodeString(-951331287))
    {
        this.storeDirectory = AppSettings.GetInstance().CombinePath(StringResolver.DecodeString(-951331280));
        this.presenceMonitor = new DevicePresenceMonitor();
        // The monitor exists from construction but reports nothing until StartPresenceWatch is
        // called.
        this.presenceMonitor.PresenceCallback = new Action<bool>(RaisePresenceChanged);
    }

    /// <summary>
    /// fileName is null until a file is stored, and Path.Combine throws on a null part. Calling
    /// this before Open or a download therefore fails.
    /// </summary>
    public string GetFilePath() => IO.Path.Combine(storeDirectory, fileName);
    public bool IsFileReceived() => fileReceived;

    #region Events
    /// <summary>
    /// Synchronized locks this instance, so adding and removing listeners are serialized with each
    /// other, but not with the invocations below.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddTransferListener(SessionAction cb) => transferListeners += cb;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveTransferListener(SessionAction cb) => transferListeners -= cb;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddProgressListener(SessionProgressHandler cb) => progressListeners += cb;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveProgressListener(SessionProgressHandler cb) => progressListeners -= cb;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddStatusListener(SessionStatusHandler cb) => statusListeners += cb;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveStatusListener(SessionStatusHandler cb) => statusListeners -= cb;
    #endregion

    /// <summary>
    /// The monitor is disposed first so that no presence callbacks arrive while the base class
    /// cancels and waits for a running transfer.
    /// </summary>
    public override void Dispose()
    {
        if (this.presenceMonitor != null)
        {
            this.presenceMonitor.Dispose();
            this.presenceMonitor = null;
        }
        base.Dispose();
    }

    /// <summary>
    /// Must be called before an automatic-port session can find a port.
    /// </summary>
    public void StartPresenceWatch() => this.presenceMonitor.Start();

    private void RaisePresenceChanged(bool isOpen)
    {
        if (PresenceChanged != null)
            PresenceChanged(isOpen);
    }

    /// <summary>
    /// First renames the stored copy to the target's file name inside the store, then copies it out
    /// with overwrite. For example, with a.bin stored, SaveAs of a path ending in b.bin leaves
    /// b.bin in the store and a copy at the path.
    /// </summary>
    public void SaveAs(string path)
    {
        var name = IO.Path.GetFileName(path);
        IO.File.Move(this.GetFilePath(), IO.Path.Combine(storeDirectory, name));
        fileName = name;
        IO.File.Copy(this.GetFilePath(), path, true);

        fileReceived = false;
    }

    /// <summary>
    /// The file name is not set for a receive. It comes from the transfer itself.
    /// </summary>
    public void RequestReceive()
    {
        var session = new SessionState();
        session.TransferDirection = CdrvLibNet.FileXferDir.IN;
        StartSession(session);
    }

    public void RequestSend()
    {
        var session = new SessionState();
        session.TransferDirection = CdrvLibNet.FileXferDir.OUT;
        // The stored file's full path is sent, so a file must have been opened or received first.
        session.Name = GetFilePath();
        StartSession(session);
    }

    /// <summary>
    /// The baud rate must parse. Defaults are no parity, 8 data bits and 1 stop bit. In manual
    /// mode, port, parity, data bits and stop bits come from settings, and unrecognized values keep
    /// the defaults. Otherwise PortNumber takes the monitor's last device port, where -1 means
    /// nothing was found and fails.
    /// </summary>
    private void StartSession(SessionState session)
    {
        // TryParse writes BaudRate straight into the session. A missing or non-numeric value
        // throws before any other setting is read.
        if (!int.TryParse(AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329241)), out session.BaudRate))
            throw new Exception(StringResolver.DecodeString(-951331266));
        session.Parity = CdrvLibNet.Parity.NOPARITY;
        session.DataBits = CdrvLibNet.Length.BYTE_8;
        session.StopBits = CdrvLibNet.Stopbit.ONESTOPBIT;

        var conn_type = AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329209));
        // A match on this fixed value selects manual mode. Any other connection type uses the
        // detected device port.
        if (conn_type == StringResolver.DecodeString(-951331677))
        {
            if (!int.TryParse(AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329196)), out session.PortNumber))
                throw new Exception(StringResolver.DecodeString(-951330856));
            // conn_type is reused to hold the trimmed parity setting.
            conn_type = AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329228)).Trim();
            if (conn_type == StringResolver.DecodeString(-951331371))
                session.Parity = CdrvLibNet.Parity.ODDPARITY;
            else if (conn_type == StringResolver.DecodeString(-951331362))
                session.Parity = CdrvLibNet.Parity.EVENPARITY;
            if (AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329273)).Trim() == StringResolver.DecodeString(-951331431))
                session.DataBits = CdrvLibNet.Length.BYTE_7;
            if (AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329256)).Trim() == StringResolver.DecodeString(-951331504))
                session.StopBits = CdrvLibNet.Stopbit.TWOSTOPBITS;
        }
        else
        {
            session.PortNumber = this.presenceMonitor.GetLastDevicePort();
            if (session.PortNumber < 0)
                throw new Exception(StringResolver.DecodeString(-951330959));
        }

        // Returns as soon as the worker thread starts. The outcome arrives later through
        // OnTransferUpdated and the listeners.
        BeginTransfer(session);
    }

    /// <summary>
    /// Copies the stored file into folder under the same name. File.Copy without overwrite throws
    /// if that name already exists there.
    /// </summary>
    protected override string ExportFile(string folder)
    {
        if (!IO.File.Exists(this.GetFilePath()))
            throw new Exception(StringResolver.DecodeString(-951330985));
        string out_path = IO.Path.Combine(folder, IO.Path.GetFileName(this.GetFilePath()));
        IO.File.Copy(this.GetFilePath(), out_path);
        return out_path;
    }

    /// <summary>
    /// Called by the base class on the worker thread while it still holds the shared lock. The file
    /// is stored as a download.
    /// </summary>
    protected override void OnFileReceived(string path)
    {
        this.StoreFile(path, true);
    }

    public void Open(string path)
    {
        // Silently ignored while a transfer runs. Otherwise RunSynchronized takes the shared lock
        // and rethrows any copy error to the caller.
        if (this.IsRunning())
            return;
        this.RunSynchronized(() => { this.StoreFile(path, false); });
    }

    private void StoreFile(string path, bool isDownload)
    {
        string name = IO.Path.GetFileName(path);
        // CreateDirectory does nothing if the folder already exists.
        IO.Directory.CreateDirectory(this.storeDirectory);
        string dst_path = IO.Path.Combine(this.storeDirectory, name);
        // Overwrites a stored file with the same name.
        IO.File.Copy(path, dst_path, true);
        fileName = name;
        fileReceived = isDownload;
        // After this the store holds only the new file. For example, storing new.bin next to
        // old.bin leaves only new.bin.
        CleanDirectory(dst_path);
    }

    protected override void ReportStatus(string message)
    {
        // Repeated messages are dropped. The base class clears lastMessage at the end of each
        // transfer, so the first message of the next transfer is always sent.
        if (this.lastMessage != message)
        {
            this.lastMessage = message;
            if (statusListeners != null)
                statusListeners(message);
        }
    }

    protected override void OnTransferUpdated(SessionState session)
    {
        // Invoked on the worker thread after each transfer ends, and again if an error escapes the
        // transfer.
        if (transferListeners != null)
            transferListeners(session);
    }

    protected override void ReportProgress(int progress)
    {
        // Only changed block counts are reported, as a percentage in integer arithmetic. For
        // example, block 25 of 200 gives 2500 / 200 = 12.
        if (this.currentProgress != progress)
        {
            this.currentProgress = progress;
            if (this.progressListeners != null)
                progressListeners(this.currentProgress * 100 / this.totalBlocks);
        }
    }

    /// <summary>
    /// Deletes every file in keepPath's folder except keepPath itself, compared by exact string
    /// equality. Subfolders are left alone, and so are files that fail to delete.
    /// </summary>
    private static void CleanDirectory(string keepPath)
    {
        string dir = IO.Path.GetDirectoryName(keepPath);
        if (!IO.Directory.Exists(dir))
            return;
        string[] files = IO.Directory.GetFiles(dir);
        if (files == null)
            return;
        foreach (string file in files)
        {
            if (keepPath != file)
            {
                try
                {
                    IO.File.Delete(file);
                }
                catch
                {
                }
            }
        }
    }
}
