/*
 * Runs one serial file transfer at a time on a background worker thread, holding the
 * SynchronizedBase lock throughout. The sequence is BeginTransfer, then RunTransfer, then
 * OpenComPort, then ReceiveFile or SendFile, then CancelTransfer to close the port, then
 * OnFileReceived for a download. Subclasses receive status text, transfer updates and the received
 * file path through the abstract hooks. Cancellation is cooperative: Cancel and Dispose set
 * cancelRequested, which the transfer loops poll, and then join the worker thread outside the
 * lock.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;
using WCSC.Commdrv;

internal abstract partial class SerialTransferBase : SynchronizedBase, IDisposable
{
    /// <summary>
    /// Replaced on each BeginTransfer. IsRunning and CancelAndWait look only at the latest thread.
    /// </summary>
    private Thread workerThread;
    private CdrvLibNet driver;
    /// <summary>
    /// Starts as an error value, so the first real result from the driver is seen as a change and
    /// reported.
    /// </summary>
    private CdrvLibNet.CommStatus status = CdrvLibNet.CommStatus.ER_OPENCOMPORT;
    /// <summary>
    /// Set by the worker when it notices a cancel. Nothing in this class waits on it; CancelAndWait
    /// joins the thread instead.
    /// </summary>
    private ManualResetEvent cancelEvent;
    protected int totalBlocks;
    protected int currentProgress;
    /// <summary>
    /// Polled by every send and receive loop. It stays set only while CancelAndWait is joining the
    /// worker.
    /// </summary>
    private bool cancelRequested;
    /// <summary>
    /// Guards Cancel so that only one CancelCallback is queued at a time. Dispose sets it
    /// permanently.
    /// </summary>
    private bool cancelQueued;
    private bool disposed;
    private TempDirectory tempDirectory;
    /// <summary>
    /// The outcome of the last transfer: Ready after a cancel, Error after a failure, Processing
    /// after a receive, and Burning after a send.
    /// </summary>
    private SessionStatus state;
    /// <summary>
    /// Holds the last status text during a transfer and the error text after a failed one.
    /// </summary>
    protected string lastMessage;
    private int bufferSize;

    /// <summary>
    /// The 1024 buffer size is set before anything else because OpenComPort passes it as both the
    /// input and the output buffer size. The temp directory name is a fixed prefix followed by
    /// name.
    /// </summary>
    public SerialTransferBase(string name)
    {
        SetBufferSize(1024);
        this.driver = new CdrvLibNet();
        this.tempDirectory = new TempDirectory(StringResolver.DecodeString(-951332511) + name);
        this.cancelEvent = new ManualResetEvent(false);
    }

    #region overrides
    abstract protected void ReportProgress(int progress);

    /// <summary>
    /// Called once at the end of each transfer, except after disposal, and again when an exception
    /// escapes the transfer.
    /// </summary>
    abstract protected void OnTransferUpdated(SessionState session);

    /// <summary>
    /// Receives the full path of the downloaded file in the temp subfolder, on the worker thread.
    /// </summary>
    abstract protected void OnFileReceived(string path);

    /// <summary>
    /// Receives every status text, including driver status names from SetStatus.
    /// </summary>
    abstract protected void ReportStatus(string message);

    abstract protected string ExportFile(string folder);
    #endregion

    #region member accessors
    protected int GetBufferSize() => this.bufferSize;
    protected void SetBufferSize(int size) => this.bufferSize = size;
    #endregion

    #region interface members

    public SessionStatus GetState() => this.state;

    /// <summary>
    /// A created thread counts as running until it reaches Stopped.
    /// </summary>
    public bool IsRunning() => ((this.workerThread != null) && !(this.workerThread.ThreadState == ThreadState.Stopped));

    /// <summary>
    /// Disposal from the finalizer goes through Shutdown, whose disposed flag prevents a second
    /// shutdown.
    /// </summary>
    ~SerialTransferBase() => this.Dispose();

    /// <summary>
    /// cancelQueued is set first so that Cancel does nothing once disposal has begun.
    /// Shutdown runs outside the shared lock, which a running transfer holds: it cancels that
    /// transfer and waits for it to end.
    /// </summary>
    public virtual void Dispose()
    {
        cancelQueued = true;
        Shutdown();
    }

    /// <summary>
    /// At most one cancel callback is queued at a time. CancelCallback clears the flag when it
    /// finishes.
    /// </summary>
    public void Cancel()
    {
        if (this.cancelQueued)
            return;
        this.cancelQueued = true;
        ThreadPool.QueueUserWorkItem(new WaitCallback(CancelCallback));
    }
    #endregion

    #region file transfer procedure

    /// <summary>
    /// Sets the flag that the send and receive loops poll, then blocks until the worker thread has
    /// ended, also when the transfer ended by itself before it saw the flag and so never signals
    /// cancelEvent. The Reset re-arms the event for the next cancel. Returns at once when nothing
    /// is running.
    /// </summary>
    private void CancelAndWait()
    {
        if (!IsRunning())
            return;

        this.cancelRequested = true;
        this.workerThread.Join();
        this.cancelEvent.Reset();
        this.cancelRequested = false;
    }

    /// <summary>
    /// Announces the port settings, opens the port with the buffer size for both directions and
    /// then applies the line settings. It waits 500 ms after each step. On any failure it closes
    /// the port and throws a message chosen by the driver status.
    /// </summary>
    protected void OpenComPort(SessionState session)
    {
        var message = new StringBuilder(StringResolver.DecodeString(-951332497));
        message.Append(StringResolver.DecodeString(-951331666)).Append(session.PortNumber).Append(StringResolver.DecodeString(-951332481)).Append(session.BaudRate).Append(StringResolver.DecodeString(-951332481)).
            Append(Enum.GetName(typeof(CdrvLibNet.Parity), session.Parity)).Append(StringResolver.DecodeString(-951332481)).
            Append(Enum.GetName(typeof(CdrvLibNet.Length), session.DataBits)).Append(StringResolver.DecodeString(-951332481)).
            Append(Enum.GetName(typeof(CdrvLibNet.Stopbit), session.StopBits)).Append(')');
        ReportStatus(message.ToString());

        // Resetting the status forces SetStatus to report the open result, even if the last
        // transfer ended on the same value.
        this.status = CdrvLibNet.CommStatus.ER_OPENCOMPORT;
        this.SetStatus(this.driver.OpenComPort(session.PortNumber, this.GetBufferSize(), this.GetBufferSize()));
        Thread.Sleep(500);

        if (status == CdrvLibNet.CommStatus.ER_NONE)
        {
            this.SetStatus(this.driver.SetPortCharacteristics(session.BaudRate, session.Parity, session.DataBits, session.StopBits, CdrvLibNet.FlowControl.NO_FLOWCONTROL));
            Thread.Sleep(500);
            if (status == CdrvLibNet.CommStatus.ER_NONE)
                return;
        }

        // Reached when either step failed, so the port is closed before the exception is thrown.
        this.driver.CloseComPort();
        switch (status)
        {
            case CdrvLibNet.CommStatus.ER_BAUD:
                throw new Exception(StringResolver.DecodeString(-951332538));
            case CdrvLibNet.CommStatus.ER_PARITY:
                throw new Exception(StringResolver.DecodeString(-951332557));
            case CdrvLibNet.CommStatus.ER_BYTE:
                throw new Exception(StringResolver.DecodeString(-951332577));
            case CdrvLibNet.CommStatus.ER_STOP:
                throw new Exception(StringResolver.DecodeString(-951332152));
            default:
                throw new Exception(StringResolver.DecodeString(-951332174));
        }
    }

    /// <summary>
    /// Used both after a finished transfer and after a failure to end the driver's transfer and
    /// close the port. It waits 2.5 s, aborts, sends a CANCEL command, aborts again and then
    /// closes.
    /// </summary>
    private void CancelTransfer(CdrvLibNet.FileXferDir dir, CdrvLibNet.FileXferProt prot, string info)
    {
        ReportStatus(StringResolver.DecodeString(-951332204));
        Thread.Sleep(2500);

        this.driver.Abort();
        CdrvLibNet.FileXferInfo fi;
        this.SetStatus(this.driver.FileXfer(CdrvLibNet.FileXferCmd.CANCEL, dir, prot, info, out fi));
        this.driver.Abort();

        this.SetStatus(this.driver.CloseComPort());
    }

    /// <summary>
    /// Runs the transfer on workerThread under the shared lock. RunTransfer catches its own
    /// transfer errors, so only exceptions escaping its finally or the listeners arrive here. They
    /// are turned into Error, with the message in session.Message.
    /// </summary>
    protected void BeginTransfer(SessionState session)
    {
        this.workerThread = new Thread(() =>
        {
            // InvokeSynchronized blocks here while another transfer, or an Open, holds the shared
            // lock.
            var ex = this.InvokeSynchronized(() => { this.RunTransfer(session); });
            if (ex != null)
            {
                this.state = SessionStatus.Error;
                this.lastMessage = ex.Message;
                session.Message = this.lastMessage;
                this.OnTransferUpdated(session);
            }
        });
        // As a background thread it does not keep the process alive after the UI exits.
        this.workerThread.IsBackground = true;
        this.workerThread.Start();
    }

    /// <summary>
    /// Prepares a temp copy, opens the port and runs the receive or send loop. It then closes the
    /// link and delivers a received file. Every path ends in the finally block, which sets state
    /// and notifies the subclass.
    /// </summary>
    private void RunTransfer(SessionState session)
    {
        Exception ex = null;
        bool needCancel = false;

        string out_dir = null, out_path = null;
        try
        {
            // Each transfer works in a fresh temp subfolder.
            out_dir = this.tempDirectory.CreateSubFolder();
            if (session.TransferDirection == CdrvLibNet.FileXferDir.IN)
                out_dir += StringResolver.DecodeString(-951332246);
            else
            {
                // For a send, the source is copied into the temp folder, and out_dir becomes that
                // file's path, which is what the driver is given.
                var in_path = session.Name;
                if (!System.IO.File.Exists(in_path))
                    throw new Exception(StringResolver.DecodeString(-951330985));

                out_path = System.IO.Path.Combine(out_dir, Path.GetFileName(in_path));
                System.IO.File.Copy(in_path, out_path);
                out_dir = out_path;
            }

            this.OpenComPort(session);

            // From here on, a failure must also close the port through CancelTransfer.
            needCancel = true;
            ReportStatus(StringResolver.DecodeString(-951332238));
            Logger.Write(StringResolver.DecodeString(-951332278) + session.ToString());

            if (session.TransferDirection == CdrvLibNet.FileXferDir.IN)
                this.ReceiveFile(CdrvLibNet.FileXferProt.X_1KCRC, out_dir, ref out_path);
            else
                this.SendFile(CdrvLibNet.FileXferProt.X_1KCRC, out_dir);
            // Closes the link after a successful transfer as well.
            this.CancelTransfer(session.TransferDirection, CdrvLibNet.FileXferProt.X_1KCRC, out_dir);
            needCancel = false;

            if (session.TransferDirection == CdrvLibNet.FileXferDir.IN)
            {
                if (out_path == null)
                    throw new Exception(StringResolver.DecodeString(-951332298));
                // Path.Combine returns out_path unchanged when the driver reported a rooted name.
                this.OnFileReceived(Path.Combine(out_dir, out_path));
            }
        }
        catch (Exception e)
        {
            // Only set once the port is open, so a failure while opening is not followed by a
            // second close.
            if (needCancel)
                this.CancelTransfer(session.TransferDirection, CdrvLibNet.FileXferProt.X_1KCRC, out_dir);
            out_path = null;
            ex = e;
        }
        finally
        {
            this.lastMessage = null;
            // A cancel outranks an error. The loops end a cancel with throw null, whose
            // NullReferenceException lands in ex but still yields Ready.
            if (this.cancelRequested)
            {
                this.state = SessionStatus.Ready;
                // Marks the cancel as seen; CancelAndWait waits for this thread to end.
                this.cancelEvent.Set();
            }
            else if (ex != null)
            {
                this.state = SessionStatus.Error;
                this.lastMessage = ex.Message;
            }
            else if (session.TransferDirection == CdrvLibNet.FileXferDir.IN)
                this.state = SessionStatus.Processing;
            else
                this.state = SessionStatus.Burning;

            // session.Message carries the error text. It is null after success or cancellation.
            session.Message = this.lastMessage;
            // Listeners are not called once disposal has begun.
            if (!this.disposed)
                this.OnTransferUpdated(session);

            Logger.Write(StringResolver.DecodeString(-951332338) + Enum.GetName(typeof(CdrvLibNet.CommStatus), this.status) + StringResolver.DecodeString(-951331869));
        }
    }

    /// <summary>
    /// The first loop repeats READY until the driver reports ER_NONE, and waiting-for-connect only
    /// updates status. The second loop repeats TRANSFER until success and watches the byte count
    /// for stalls. Any unexpected status throws with the phase text and the status name.
    /// </summary>
    private void SendFile(CdrvLibNet.FileXferProt prot, string info)
    {
        CdrvLibNet.FileXferInfo fi_prev = new CdrvLibNet.FileXferInfo();
        var report = StringResolver.DecodeString(-951331891);

        while (!cancelRequested)
        {
            SetStatus(driver.FileXfer(
                CdrvLibNet.FileXferCmd.READY,
                CdrvLibNet.FileXferDir.OUT,
                prot,
                info,
                out fi_prev));

            if (status == CdrvLibNet.CommStatus.ER_NONE)
                break;

            switch (status)
            {
                case CdrvLibNet.CommStatus.ER_WAITCONNECT:
                    {
                        this.ReportStatus(StringResolver.DecodeString(-951331876));
                    }
                    break;
                default:
                    {
                        throw new Exception($"{report}{Enum.GetName(typeof(CdrvLibNet.CommStatus), this.status)}");
                    }
            }
            Thread.Sleep(0);
        }

        // throw null raises a NullReferenceException, which RunTransfer catches and, with
        // cancelRequested set, turns into Ready.
        if (cancelRequested)
            throw null;

        report = StringResolver.DecodeString(-951331911);
        var fi_cur = fi_prev;
        // Counts lack of progress: an unchanged non-zero byte count adds 1, a falling count adds
        // 2, and growth resets it to 0. For example, 101 unchanged polls in a row, or 51 drops,
        // exceed 100 and fail.
        int stallCount = 0;
        while (!cancelRequested)
        {
            this.SetStatus(this.driver.FileXfer(
                CdrvLibNet.FileXferCmd.TRANSFER,
                CdrvLibNet.FileXferDir.OUT,
                prot,
                info,
                out fi_cur));

            switch (this.status)
            {
                case CdrvLibNet.CommStatus.ER_NONE:
                    {
                        ReportStatus(StringResolver.DecodeString(-951331955));
                        return;
                    }
                case CdrvLibNet.CommStatus.ER_CANCEL:
                    {
                        throw new Exception(StringResolver.DecodeString(-951331995));
                    }
                case CdrvLibNet.CommStatus.ER_OPENCOMPORT:
                case CdrvLibNet.CommStatus.ER_WAITCONNECT:
                    {
                        // No bytes moved yet is reported but not counted as a stall.
                        if (fi_prev.NumberOfBytes == fi_cur.NumberOfBytes && fi_prev.NumberOfBytes == 0)
                        {
                            this.ReportStatus(StringResolver.DecodeString(-951332017));
                        }
                        else if (fi_prev.NumberOfBytes == fi_cur.NumberOfBytes && fi_prev.NumberOfBytes > 0)
                        {
                            this.ReportStatus(StringResolver.DecodeString(-951332049));
                            stallCount += 1;
                        }
                        else if (fi_prev.NumberOfBytes > fi_cur.NumberOfBytes)
                        {
                            this.ReportStatus(StringResolver.DecodeString(-951332034));
                            stallCount += 2;
                        }
                        else if (fi_prev.NumberOfBytes < fi_cur.NumberOfBytes)
                        {
                            this.ReportStatus(StringResolver.DecodeString(-951332072));
                            stallCount = 0;
                        }

                        if (stallCount > 100)
                            throw new Exception(StringResolver.DecodeString(-951333653));
                    }
                    break;
                default:
                    {
                        throw new Exception($"{report}{Enum.GetName(typeof(CdrvLibNet.CommStatus), this.status)}");
                    }
            }
            // Each poll is compared with the one just before it.
            fi_prev = fi_cur;
            Thread.Sleep(0);
        }

        if (cancelRequested)
            throw null;
    }

    /// <summary>
    /// Like SendFile, but the name of the incoming file is taken from the driver while it waits.
    /// That name is written back through path, and success is refused without one.
    /// </summary>
    private void ReceiveFile(CdrvLibNet.FileXferProt prot, string info, ref string path)
    {
        CdrvLibNet.FileXferInfo fi;
        string report = StringResolver.DecodeString(-951333639);
        while (!cancelRequested)
        {
            this.SetStatus(this.driver.FileXfer(
                CdrvLibNet.FileXferCmd.READY,
                CdrvLibNet.FileXferDir.IN,
                prot,
                info,
                out fi));

            if (status == CdrvLibNet.CommStatus.ER_NONE)
                break;

            switch (status)
            {
                case CdrvLibNet.CommStatus.ER_WAITCONNECT:
                    {
                        ReportStatus(StringResolver.DecodeString(-951331876));
                    }
                    break;
                default:
                    {
                        throw new Exception($"{report}{Enum.GetName(typeof(CdrvLibNet.CommStatus), this.status)}");
                    }
            }
            Thread.Sleep(0);
        }

        if (cancelRequested)
            throw null;

        report = StringResolver.DecodeString(-951333683);
        while (!cancelRequested)
        {
            this.SetStatus(this.driver.FileXfer(
                CdrvLibNet.FileXferCmd.TRANSFER,
                CdrvLibNet.FileXferDir.IN,
                prot,
                info,
                out fi));

            switch (status)
            {
                case CdrvLibNet.CommStatus.ER_NONE:
                    {
                        if (path == null)
                            throw new Exception(StringResolver.DecodeString(-951332298));
                        this.ReportStatus(StringResolver.DecodeString(-951331955));
                        return;
                    }
                case CdrvLibNet.CommStatus.ER_CANCEL:
                    {
                        throw new Exception(StringResolver.DecodeString(-951331995));
                    }
                case CdrvLibNet.CommStatus.ER_WAITCONNECT:
                    {
                        // The name is captured during waiting because the final ER_NONE result is
                        // not read for it.
                        if (fi.FName != null)
                            path = fi.FName;
                        if (fi.NumberOfBytes > 0)
                            this.ReportStatus(StringResolver.DecodeString(-951333726));
                        else
                            this.ReportStatus(StringResolver.DecodeString(-951331876));
                    }
                    break;
                case CdrvLibNet.CommStatus.ER_FILEOPEN:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333703)}");
                    }
                case CdrvLibNet.CommStatus.ER_FILERECEIVE:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333753)}");
                    }
                case CdrvLibNet.CommStatus.ER_SEEKFAILED:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951330256)}");
                    }
                case CdrvLibNet.CommStatus.ER_PARITY:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333746)}");
                    }
                case CdrvLibNet.CommStatus.ER_STRWRITE:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333785)}");
                    }
                case CdrvLibNet.CommStatus.ER_TIMEOUT:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333653)}");
                    }
                case CdrvLibNet.CommStatus.ER_WRITEWPORT:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333772)}");
                    }
                case CdrvLibNet.CommStatus.ER_OPENCOMPORT:
                    {
                        throw new Exception($"{report}{StringResolver.DecodeString(-951333820)}");
                    }
                default:
                    throw new Exception(StringResolver.DecodeString(-951333806));
            }
            Thread.Sleep(0);
        }

        if (cancelRequested)
            throw null;
    }

    /// <summary>
    /// Only changes are stored and reported, so a status that stays the same is not repeated.
    /// </summary>
    protected void SetStatus(CdrvLibNet.CommStatus cs)
    {
        if (this.status != cs)
        {
            this.status = cs;
            ReportStatus(Enum.GetName(typeof(CdrvLibNet.CommStatus), cs));
        }
    }

    private void ReportTransferInfo(CdrvLibNet.FileXferInfo result)
    {
        var sb = new StringBuilder();
        sb.Append(result.FName).Append(StringResolver.DecodeString(-951333855)).Append(result.CurrentBlock).
            Append(StringResolver.DecodeString(-951333855)).Append(result.FileSize).Append(StringResolver.DecodeString(-951333855)).
            Append(result.OffsetBytes).Append(StringResolver.DecodeString(-951333855)).Append(result.NumberOfBytes);
        ReportStatus(sb.ToString());
    }

    /// <summary>
    /// Runs once, guarded by disposed. It stops any running transfer and waits for it before
    /// closing the event.
    /// </summary>
    private void Shutdown()
    {
        if (this.disposed)
            return;

        this.disposed = true;
        this.CancelAndWait();
        if (this.cancelEvent != null)
        {
            cancelEvent.Close();
            cancelEvent = null;
        }
    }
    #endregion

    /// <summary>
    /// cancelQueued is cleared only after CancelAndWait returns, which allows the next Cancel.
    /// It runs outside the shared lock, which the running transfer holds until it ends.
    /// </summary>
    private void CancelCallback(object state)
    {
        this.CancelAndWait();
        this.cancelQueued = false;
    }
}
