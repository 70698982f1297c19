/*
 * Runs a fixed-size window that drives one FileSession. Through it the user opens or saves an
 * image file, starts a burn (send) or download (receive) job, and follows the session's state,
 * status text and device presence. The constructor subscribes to the session's callbacks. Two
 * delayed steps follow, InitializeView and then ShowLogArea, which reopen the last file, start
 * presence monitoring and only then enable the controls. Callbacks are moved to the UI thread and
 * write into the log list, and OnStateChanged ends each job's busy display. UpdateImageInfo sets
 * _fileName and _isSaved. These decide whether the file button opens or saves, and whether
 * closing, burning or opening asks to save first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Owns the _burner session for its whole lifetime and disposes it in OnClosing once a close is
/// allowed.
/// </summary>
internal sealed class MainForm : Form
{
    #region Form

    /// <summary>
    /// InitializeComponent never assigns this container, so Dispose relies on its null check.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Log list, hidden and disabled until ShowLogArea runs. LogMessage appends to it and scrolls
    /// to the end, and a null message clears it.
    /// </summary>
    private ListBox lstLog;

    /// <summary>
    /// Serves two roles. btnFileAction_Click reads its text to choose open or save, UpdateImageInfo
    /// switches and moves it, and TurnProgressBar hides it while a job runs.
    /// </summary>
    private Button btnFileAction;
    /// <summary>
    /// Visible only while a job is busy. Clicking it asks the session to cancel.
    /// </summary>
    private Button btnCancel;
    /// <summary>
    /// Shows a marquee during startup and while busy, and is hidden in Blocks style otherwise.
    /// </summary>
    private ProgressBar prgProgress;

    private PictureBox pbBurn;
    private PictureBox pbDownload;

    private Panel plBottom;

    /// <summary>
    /// Holds the fitted file description. Its width limits that text, and its Left plus the
    /// measured text width places btnFileAction.
    /// </summary>
    private Label lbl当前固件;

    private Panel plSmallDelimmiter;

    /// <summary>
    /// Menu strip whose colors are set through setter methods. It stays disabled until
    /// SetControlsEnabled(true).
    /// </summary>
    private AppMenuStrip mnMainMenu;
    private ToolStripMenuItem tsmiFile;
    private ToolStripMenuItem tsmiOpen;
    private ToolStripMenuItem tsmiSettings;
    private ToolStripMenuItem tsmiPortSettings;
    private ToolStripMenuItem tsmiSaveAs;

    private PictureBox pbLogBackground;
    private PictureBox pbModeLogo;
    private PictureBox pbLogo;

    #endregion

    #region State

    /// <summary>
    /// The single session, created in the constructor. Every file and job action goes through it.
    /// </summary>
    private FileSession _burner;
    /// <summary>
    /// File name without folder, taken from the last UpdateImageInfo. It is null until then, and
    /// DownloadStarted and TurnProgressBar treat that as no file loaded.
    /// </summary>
    private string _fileName;
    /// <summary>
    /// Last reported device presence. It selects the logo image and the text pbLogo_Paint draws.
    /// </summary>
    private bool _deviceConnected;
    /// <summary>
    /// True means there are no unsaved changes. UpdateImageInfo sets it to false when the session
    /// reports changes, and that makes Check ask the user before continuing.
    /// </summary>
    private bool _isSaved = true;

    #endregion

    public MainForm()
    {
        Logger.Write(StringResolver.DecodeString(-951328803));

        InitializeComponent();

        // 显示版本
        this.Text = this.Text + StringResolver.DecodeString(-951328844)
            + Assembly.GetExecutingAssembly().GetName().Version.ToString(2);

        // 初始化 IMG 烧录器。
        _burner = new FileSession();
        // The listeners are attached before any Open or presence watch starts, so the session's
        // first events reach the form.
        _burner.AddTransferListener(new SessionAction(this.OnStateChanged));
        _burner.AddStatusListener(new SessionStatusHandler(this.OnStatusChanged));
        _burner.AddProgressListener(new SessionProgressHandler(this.OnProgress));
        // PresenceChanged is assigned rather than added to, so it holds only this handler.
        _burner.PresenceChanged = new Action<bool>(this.OnDeviceConnectionChanged);

        Logger.Write(StringResolver.DecodeString(-951328836));

        // Runs InitializeView 100 ms after construction instead of inline. Until ShowLogArea runs,
        // the menu, bottom panel and action pictures stay disabled as the designer left them.
        ControlHelper.InvokeLater(this, 100, () => InitializeView());
    }

    /// <summary>
    /// 释放该组件正在使用的所有资源。
    /// </summary>
    /// <param name="disposing">如果应释放托管资源，则为 true；否则为 false。</param>
    protected override void Dispose(bool disposing)
    {
        // disposing is false on the finalizer path, where managed components must not be touched.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows 窗体设计器生成的代码

    /// <summary>
    /// 初始化设计器所支持的所需成员。
    /// </summary>
    private void InitializeComponent()
    {
        this.lstLog = new System.Windows.Forms.ListBox();
        this.btnFileAction = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.prgProgress = new System.Windows.Forms.ProgressBar();
        this.plBottom = new System.Windows.Forms.Panel();
        this.lbl当前固件 = new System.Windows.Forms.Label();
        this.plSmallDelimmiter = new System.Windows.Forms.Panel();
        this.mnMainMenu = new AppMenuStrip();
        this.tsmiFile = new ToolStripMenuItem();
        this.tsmiOpen = new ToolStripMenuItem();
        this.tsmiSaveAs = new ToolStripMenuItem();
        this.tsmiSettings = new ToolStripMenuItem();
        this.tsmiPortSettings = new ToolStripMenuItem();
        this.pbLogo = new System.Windows.Forms.PictureBox();
        this.pbModeLogo = new System.Windows.Forms.PictureBox();
        this.pbLogBackground = new System.Windows.Forms.PictureBox();
        this.pbBurn = new System.Windows.Forms.PictureBox();
        this.pbDownload = new System.Windows.Forms.PictureBox();

        this.plBottom.SuspendLayout();
        this.mnMainMenu.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbModeLogo)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogBackground)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbBurn)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbDownload)).BeginInit();
        this.SuspendLayout();
        //
        // lstLog
        //
        this.lstLog.BackColor = System.Drawing.SystemColors.Window;
        this.lstLog.Enabled = false;
        this.lstLog.FormattingEnabled = true;
        this.lstLog.ItemHeight = 16;
        this.lstLog.Location = new System.Drawing.Point(16, 81);
        this.lstLog.Margin = new System.Windows.Forms.Padding(4);
        this.lstLog.Name = StringResolver.DecodeString(-951328869);
        this.lstLog.ScrollAlwaysVisible = true;
        this.lstLog.Size = new System.Drawing.Size(387, 132);
        this.lstLog.TabIndex = 4;
        this.lstLog.Visible = false;
        this.lstLog.DoubleClick += new System.EventHandler(this.lstLog_DoubleClick);
        //
        // btnFileAction
        //
        this.btnFileAction.BackColor = System.Drawing.Color.Gray;
        this.btnFileAction.FlatAppearance.BorderSize = 0;
        this.btnFileAction.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnFileAction.Font = new System.Drawing.Font(StringResolver.DecodeString(-951328918), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnFileAction.ForeColor = System.Drawing.Color.White;
        this.btnFileAction.Location = new System.Drawing.Point(121, 1);
        this.btnFileAction.Margin = new System.Windows.Forms.Padding(4);
        this.btnFileAction.Name = StringResolver.DecodeString(-951328953);
        this.btnFileAction.Size = new System.Drawing.Size(75, 25);
        this.btnFileAction.TabIndex = 27;
        this.btnFileAction.Text = StringResolver.DecodeString(-951328938);
        this.btnFileAction.UseVisualStyleBackColor = false;
        this.btnFileAction.Visible = false;
        this.btnFileAction.Click += new System.EventHandler(this.btnFileAction_Click);
        //
        // btnCancel
        //
        this.btnCancel.BackColor = System.Drawing.Color.DimGray;
        this.btnCancel.FlatAppearance.BorderSize = 0;
        this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnCancel.Font = new System.Drawing.Font(StringResolver.DecodeString(-951328918),
            9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnCancel.ForeColor = System.Drawing.Color.White;
        this.btnCancel.Location = new System.Drawing.Point(244, -1);
        this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
        this.btnCancel.Name = StringResolver.DecodeString(-951328988);
        this.btnCancel.Size = new System.Drawing.Size(73, 24);
        this.btnCancel.TabIndex = 36;
        this.btnCancel.Text = StringResolver.DecodeString(-951328969);
        this.btnCancel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnCancel.UseVisualStyleBackColor = false;
        this.btnCancel.Visible = false;
        this.btnCancel.Click += new System.EventHandler(this.ProgressCanceled);
        //
        // prgProgress
        //
        this.prgProgress.BackColor = System.Drawing.Color.Silver;
        this.prgProgress.ForeColor = System.Drawing.Color.DarkRed;
        this.prgProgress.Location = new System.Drawing.Point(318, 2);
        this.prgProgress.Name = StringResolver.DecodeString(-951329022);
        this.prgProgress.Size = new System.Drawing.Size(100, 23);
        this.prgProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        this.prgProgress.TabIndex = 37;
        //
        // plBottom
        //
        this.plBottom.BackColor = System.Drawing.Color.DimGray;
        this.plBottom.Controls.Add(this.btnFileAction);
        this.plBottom.Controls.Add(this.lbl当前固件);
        this.plBottom.Controls.Add(this.prgProgress);
        this.plBottom.Controls.Add(this.btnCancel);
        this.plBottom.Enabled = false;
        this.plBottom.Location = new System.Drawing.Point(0, 331);
        this.plBottom.Name = StringResolver.DecodeString(-951329001);
        this.plBottom.Size = new System.Drawing.Size(420, 27);
        this.plBottom.TabIndex = 40;
        //
        // lbl当前固件
        //
        this.lbl当前固件.Font = new System.Drawing.Font(StringResolver.DecodeString(-951328918), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lbl当前固件.ForeColor = System.Drawing.Color.White;
        this.lbl当前固件.Location = new System.Drawing.Point(3, 3);
        this.lbl当前固件.Name = StringResolver.DecodeString(-951330590);
        this.lbl当前固件.Size = new System.Drawing.Size(244, 20);
        this.lbl当前固件.TabIndex = 0;
        this.lbl当前固件.Text = StringResolver.DecodeString(-951330571);
        this.lbl当前固件.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // plSmallDelimmiter
        //
        this.plSmallDelimmiter.BackColor = System.Drawing.Color.CornflowerBlue;
        this.plSmallDelimmiter.Enabled = false;
        this.plSmallDelimmiter.Location = new System.Drawing.Point(0, 328);
        this.plSmallDelimmiter.Name = StringResolver.DecodeString(-951330616);
        this.plSmallDelimmiter.Size = new System.Drawing.Size(420, 3);
        this.plSmallDelimmiter.TabIndex = 42;
        //
        // mnMainMenu
        //
        this.mnMainMenu.Enabled = false;
        this.mnMainMenu.Font = new System.Drawing.Font(StringResolver.DecodeString(-951328918), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.mnMainMenu.ForeColor = System.Drawing.Color.White;
        this.mnMainMenu.SeparatorColor(System.Drawing.Color.White);
        this.mnMainMenu.ImageBackColor(System.Drawing.Color.White);
        this.mnMainMenu.GripColor(System.Drawing.Color.White);
        this.mnMainMenu.Items.AddRange(new ToolStripItem[] { this.tsmiFile, this.tsmiSettings });
        this.mnMainMenu.Location = new System.Drawing.Point(0, 0);
        this.mnMainMenu.CheckedBackColor(System.Drawing.Color.DarkGray);
        this.mnMainMenu.CheckedBorderColor(System.Drawing.Color.DarkGray);
        this.mnMainMenu.MenuBackColor(System.Drawing.Color.DimGray);
        this.mnMainMenu.MenuBorderColor(System.Drawing.Color.White);
        this.mnMainMenu.PressedBackColor(System.Drawing.Color.DimGray);
        this.mnMainMenu.SelectedBackColor(System.Drawing.Color.CornflowerBlue);
        this.mnMainMenu.SelectedBorderColor(System.Drawing.Color.DimGray);
        this.mnMainMenu.TextColor(System.Drawing.Color.White);
        this.mnMainMenu.DropDownBackColor(System.Drawing.Color.White);
        this.mnMainMenu.PressedBorderColor(System.Drawing.Color.DimGray);
        this.mnMainMenu.DropDownBorderColor(System.Drawing.Color.DimGray);
        this.mnMainMenu.Name = StringResolver.DecodeString(-951330601);
        this.mnMainMenu.Size = new System.Drawing.Size(420, 24);
        this.mnMainMenu.TabIndex = 43;
        this.mnMainMenu.Text = StringResolver.DecodeString(-951330601);
        this.mnMainMenu.Paint += new System.Windows.Forms.PaintEventHandler(this.mnMainMenu_Paint);
        //
        // tsmiFile
        //
        this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOpen,
            this.tsmiSaveAs});
        this.tsmiFile.Name = StringResolver.DecodeString(-951330644);
        this.tsmiFile.Size = new System.Drawing.Size(42, 20);
        this.tsmiFile.Text = StringResolver.DecodeString(-951330680);
        //
        // tsmiOpen
        //
        this.tsmiOpen.Name = StringResolver.DecodeString(-951330667);
        this.tsmiOpen.Size = new System.Drawing.Size(136, 22);
        this.tsmiOpen.Text = StringResolver.DecodeString(-951328938);
        this.tsmiOpen.MouseLeave += new System.EventHandler(this.tsmiOpen_MouseLeave);
        this.tsmiOpen.MouseEnter += new System.EventHandler(this.tsmiOpen_MouseEnter);
        this.tsmiOpen.Click += new System.EventHandler(this.OpenFile);
        //
        // tsmiSaveAs
        //
        this.tsmiSaveAs.Name = StringResolver.DecodeString(-951330703);
        this.tsmiSaveAs.Size = new System.Drawing.Size(136, 22);
        this.tsmiSaveAs.Text = StringResolver.DecodeString(-951330737);
        this.tsmiSaveAs.MouseLeave += new System.EventHandler(this.tsmiSaveAs_MouseLeave);
        this.tsmiSaveAs.MouseEnter += new System.EventHandler(this.tsmiSaveAs_MouseEnter);
        this.tsmiSaveAs.Click += new System.EventHandler(this.SaveFileAs);
        //
        // tsmiSettings
        //
        this.tsmiSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPortSettings});
        this.tsmiSettings.Name = StringResolver.DecodeString(-951330722);
        this.tsmiSettings.Size = new System.Drawing.Size(68, 20);
        this.tsmiSettings.Text = StringResolver.DecodeString(-951329101);
        //
        // tsmiPortSettings
        //
        this.tsmiPortSettings.Name = StringResolver.DecodeString(-951330754);
        this.tsmiPortSettings.Size = new System.Drawing.Size(109, 22);
        this.tsmiPortSettings.Text = StringResolver.DecodeString(-951330790);
        this.tsmiPortSettings.MouseLeave += new System.EventHandler(this.tsmiPortSettings_MouseLeave);
        this.tsmiPortSettings.MouseEnter += new System.EventHandler(this.tsmiPortSettings_MouseEnter);
        this.tsmiPortSettings.Click += new System.EventHandler(this.ShowPortSettings);
        //
        // pbLogo
        //
        this.pbLogo.BackColor = System.Drawing.Color.White;
        this.pbLogo.Image = ImageResources.ButtonTop();
        this.pbLogo.Location = new System.Drawing.Point(228, 24);
        this.pbLogo.Name = StringResolver.DecodeString(-951330328);
        this.pbLogo.Size = new System.Drawing.Size(192, 41);
        this.pbLogo.TabIndex = 46;
        this.pbLogo.TabStop = false;
        this.pbLogo.Paint += new System.Windows.Forms.PaintEventHandler(this.pbLogo_Paint);
        //
        // pbModeLogo
        //
        this.pbModeLogo.BackColor = System.Drawing.Color.White;
        this.pbModeLogo.BackgroundImage = ImageResources.Logo();
        this.pbModeLogo.Location = new System.Drawing.Point(23, 31);
        this.pbModeLogo.Name = StringResolver.DecodeString(-951330368);
        this.pbModeLogo.Size = new System.Drawing.Size(81, 34);
        this.pbModeLogo.TabIndex = 45;
        this.pbModeLogo.TabStop = false;
        //
        // pbLogBackground
        //
        this.pbLogBackground.BackgroundImage = ImageResources.LogBackground();
        this.pbLogBackground.Enabled = false;
        this.pbLogBackground.Location = new System.Drawing.Point(12, 77);
        this.pbLogBackground.Name = StringResolver.DecodeString(-951330350);
        this.pbLogBackground.Size = new System.Drawing.Size(395, 141);
        this.pbLogBackground.TabIndex = 44;
        this.pbLogBackground.TabStop = false;
        this.pbLogBackground.Visible = false;
        //
        // pbBurn
        //
        this.pbBurn.BackgroundImage = ImageResources.BurnButton();
        this.pbBurn.Enabled = false;
        this.pbBurn.Location = new System.Drawing.Point(12, 237);
        this.pbBurn.Name = StringResolver.DecodeString(-951330389);
        this.pbBurn.Size = new System.Drawing.Size(182, 73);
        this.pbBurn.TabIndex = 38;
        this.pbBurn.TabStop = false;
        this.pbBurn.MouseLeave += new System.EventHandler(this.pbBurn_MouseLeave);
        this.pbBurn.Click += new System.EventHandler(this.BurnStarted);
        this.pbBurn.MouseEnter += new System.EventHandler(this.pbBurn_MouseEnter);
        //
        // pbDownload
        //
        this.pbDownload.BackgroundImage = ImageResources.DownloadButton();
        this.pbDownload.Enabled = false;
        this.pbDownload.Location = new System.Drawing.Point(225, 237);
        this.pbDownload.Name = StringResolver.DecodeString(-951330371);
        this.pbDownload.Size = new System.Drawing.Size(182, 73);
        this.pbDownload.TabIndex = 39;
        this.pbDownload.TabStop = false;
        this.pbDownload.MouseLeave += new System.EventHandler(this.pbDownload_MouseLeave);
        this.pbDownload.Click += new System.EventHandler(this.DownloadStarted);
        this.pbDownload.MouseEnter += new System.EventHandler(this.pbDownload_MouseEnter);
        //
        // MainForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(420, 358);
        this.Controls.Add(this.pbLogo);
        this.Controls.Add(this.pbModeLogo);
        this.Controls.Add(this.lstLog);
        this.Controls.Add(this.pbLogBackground);
        this.Controls.Add(this.plSmallDelimmiter);
        this.Controls.Add(this.pbBurn);
        this.Controls.Add(this.pbDownload);
        this.Controls.Add(this.plBottom);
        this.Controls.Add(this.mnMainMenu);
        this.Font = new System.Drawing.Font(StringResolver.DecodeString(-951328918), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MainMenuStrip = this.mnMainMenu;
        this.Margin = new System.Windows.Forms.Padding(4);
        this.MaximizeBox = false;
        this.Name = StringResolver.DecodeString(-951330422);
        this.Text = StringResolver.DecodeString(-951330410);
        this.plBottom.ResumeLayout(false);
        this.mnMainMenu.ResumeLayout(false);
        this.mnMainMenu.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbModeLogo)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogBackground)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbBurn)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbDownload)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    /// <summary>
    /// Runs once, 100 ms after construction. It lays out controls that depend on measured sizes,
    /// restores the last file, starts presence watching, then schedules ShowLogArea.
    /// </summary>
    private void InitializeView()
    {
        Logger.Write(StringResolver.DecodeString(-951330451));
        // Centers the log list inside the log background with equal margins. With the designer
        // sizes, margin = 141 - 132 = 9, so Top = 77 + 4 = 81, Left = 12 + 4 = 16 and Width = 395
        // - 9 = 386. Integer division drops the odd pixel to the right and bottom.
        int margin = pbLogBackground.Height - lstLog.Height;
        lstLog.Top = pbLogBackground.Top + margin / 2;
        lstLog.Width = pbLogBackground.Width - margin;
        lstLog.Left = pbLogBackground.Left + margin / 2;

        float buttonLeft;
        using (Graphics graphics = CreateGraphics())
        {
            // The file button is placed 10 px after the measured width of the label's initial
            // text.
            buttonLeft = graphics.MeasureString(lbl当前固件.Text, lbl当前固件.Font).Width;
        }
        // Adds the label's Left and a 10 px gap. A measured width of 120.4 with Left 3 gives
        // 133.4, which the cast truncates to 133.
        buttonLeft += lbl当前固件.Left + 10;
        btnFileAction.Left = (int)buttonLeft;
        btnFileAction.Visible = true;
        Logger.Write(StringResolver.DecodeString(-951330481));
        Logger.Write(StringResolver.DecodeString(-951330507));

        // A saved last file is reopened only if it still exists. A failure is logged and startup
        // continues without a file.
        string lastFile = AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329168));
        // File.Exists returns false for a null or empty path, so a missing setting simply skips
        // the restore.
        if (File.Exists(lastFile))
        {
            try
            {
                // The bare catch covers both Open and UpdateImageInfo, so either failing only
                // logs.
                _burner.Open(lastFile);
                LogMessage(StringResolver.DecodeString(-951330078));
                UpdateImageInfo(_burner.GetFilePath());
            }
            catch
            {
                Logger.Write(StringResolver.DecodeString(-951330111));
            }
        }
        Logger.Write(StringResolver.DecodeString(-951330142));
        // Started after the restore. Presence reports then arrive through
        // OnDeviceConnectionChanged.
        _burner.StartPresenceWatch();
        Logger.Write(StringResolver.DecodeString(-951330168));
        // Reveals the log area and enables every control 400 ms later, so clicks cannot reach the
        // session before the saved file and monitoring are set up.
        ControlHelper.InvokeLater(this, 400, () => ShowLogArea());
    }

    /// <summary>
    /// Final startup step. Afterwards every top-level control is enabled and the progress bar is in
    /// the same hidden Blocks state TurnProgressBar(false) leaves.
    /// </summary>
    private void ShowLogArea()
    {
        Logger.Write(StringResolver.DecodeString(-951330190));
        lstLog.Visible = true;
        pbLogBackground.Visible = true;
        SetControlsEnabled(true);
        prgProgress.Visible = false;
        prgProgress.Style = ProgressBarStyle.Blocks;
        Logger.Write(StringResolver.DecodeString(-951330223));
    }

    /// <summary>
    /// Presence handler. It swaps the logo image between its active and inactive versions.
    /// </summary>
    private void OnDeviceConnectionChanged(bool connected)
    {
        // Repeated reports of the same state are ignored, so the logo image is replaced only on an
        // actual change.
        if (_deviceConnected == connected)
        {
            return;
        }
        // The field is set before Image, so the repaint caused by the new image reads the new
        // state in pbLogo_Paint.
        _deviceConnected = connected;
        if (connected)
        {
            pbLogo.Image = ImageResources.ButtonTopActive();
            return;
        }
        pbLogo.Image = ImageResources.ButtonTop();
    }

    /// <summary>
    /// true hides the file button and shows the marquee and Cancel. false hides both and restores
    /// the file button when it still has a purpose.
    /// </summary>
    private void TurnProgressBar(bool p_isBusy)
    {
        if (p_isBusy)
        {
            btnFileAction.Visible = false;
            prgProgress.Style = ProgressBarStyle.Marquee;
            prgProgress.Visible = true;
            btnCancel.Visible = true;
            return;
        }
        btnCancel.Visible = false;
        prgProgress.Visible = false;
        prgProgress.Style = ProgressBarStyle.Blocks;
        // The file button comes back only while there are unsaved changes or no file is loaded.
        if (!_isSaved || string.IsNullOrEmpty(_fileName))
        {
            btnFileAction.Visible = true;
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Closing goes ahead only if Check allows it. The session is disposed only on that path,
        // so a cancelled close leaves it running.
        if (Check())
        {
            _burner.Dispose();
        }
        else
        {
            e.Cancel = true;
        }
        // Runs after Cancel is decided, so Closing handlers see the final value.
        base.OnClosing(e);
    }

    #region Async

    /// <summary>
    /// The state argument supplies only Message. The status shown is read from _burner.GetState()
    /// when the UI thread runs, which can be later than the event itself.
    /// </summary>
    private void OnStateChanged(SessionState state)
    {
        // Session callbacks may come from another thread, so they are re-posted to the UI thread
        // with BeginInvoke before any control is touched.
        if (InvokeRequired)
        {
            // Posts the same method with the same argument. On the UI thread InvokeRequired is
            // false and the body runs.
            Action<SessionState> mi = new Action<SessionState>(OnStateChanged);
            this.BeginInvoke(mi, state);
            return;
        }

        string strStatus;
        switch (_burner.GetState())
        {
            case SessionStatus.Error:
                strStatus = StringResolver.DecodeString(-951330256);
                break;
            case SessionStatus.Ready:
                strStatus = StringResolver.DecodeString(-951330304);
                break;
            case SessionStatus.Processing:
                strStatus = StringResolver.DecodeString(-951330292);
                break;
            case SessionStatus.Burning:
                // A null _fileName concatenates as empty, leaving just the prefix.
                strStatus = StringResolver.DecodeString(-951329824) + _fileName;
                break;
            case SessionStatus.Idle:
            default:
                strStatus = StringResolver.DecodeString(-951329806);
                break;
        }

        // Logged first, so the status line always comes before the file-info lines or the state
        // message.
        LogMessage(strStatus);
        // In the Processing state the file details are refreshed instead of logging the state
        // message, because the session's file may have changed.
        if (_burner.GetState() == SessionStatus.Processing)
        {
            UpdateImageInfo(_burner.GetFilePath());
        }
        else if (state.Message != null)
        {
            LogMessage(state.Message);
        }
        // Every state change ends the busy display, so a finished, failed or cancelled job all
        // restore the file button.
        TurnProgressBar(false);
    }

    /// <summary>
    /// 显示传入的状态信息。
    /// </summary>
    private void OnStatusChanged(string status)
    {
        // Same marshalling as OnStateChanged. BeginInvoke returns without waiting, so the calling
        // thread is not blocked.
        if (InvokeRequired)
        {
            var mi = new Action<string>(OnStatusChanged);
            BeginInvoke(mi, status);
            return;
        }
        LogMessage(status);
    }

    private void OnProgress(int p_usValue)
    {
        if (InvokeRequired)
        {
            var mi = new Action<int>(OnProgress);
            BeginInvoke(mi, p_usValue);
        }
    }

    /// <summary>
    /// 将列表滚动到底部。
    /// </summary>
    private static void ScrollToBottom(ListBox p_list)
    {
        // Example: a client height of 132 with 16-pixel items gives 8 visible rows. With 20 items,
        // TopIndex = 20 - 8 + 1 = 13.
        int visibleItems = p_list.ClientSize.Height / p_list.ItemHeight;
        // Short lists clamp to 0: with 3 items and 8 visible rows, 3 - 8 + 1 = -4, so TopIndex
        // becomes 0.
        p_list.TopIndex = Math.Max(p_list.Items.Count - visibleItems + 1, 0);
    }

    /// <summary>
    /// Returns false only when the user picks Cancel. Yes runs Save As and then continues even if
    /// that dialog is dismissed. No drops the unsaved changes.
    /// </summary>
    private bool Check()
    {
        // With no unsaved changes there is no prompt and the caller continues.
        if (!_isSaved)
        {
            DialogResult result = MessageBox.Show(StringResolver.DecodeString(-951329848), StringResolver.DecodeString(-951329858), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            if (result == DialogResult.Cancel) { return false; }
            if (result == DialogResult.Yes)
            {
                SaveFileAs(null, null);
            }
        }

        return true;
    }

    #endregion

    #region Events

    /// <summary>
    /// Check runs first, so unsaved changes can be saved before the session's file is replaced.
    /// </summary>
    private void OpenFile(object sender, EventArgs e)
    {
        if (!Check())
        {
            return;
        }
        using (var dlg = new OpenFileDialog())
        {
            // Remembered folder. Directory.Exists is false for a missing, deleted or null path,
            // and then the default value is used.
            string strInitialDir = AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329132));
            if (!Directory.Exists(strInitialDir))
            {
                strInitialDir = AppSettings.GetInstance().GetDefaultValue(StringResolver.DecodeString(-951329132));
            }

            dlg.InitialDirectory = strInitialDir;
            // The dialog refuses names that do not exist, so Open gets an existing path.
            dlg.CheckFileExists = true;

            DialogResult result = dlg.ShowDialog(this);
            if (result != DialogResult.OK) { return; }

            try
            {
                string strFileName = dlg.FileName;

                // The folder is remembered before Open, so it is kept even if opening fails.
                AppSettings.GetInstance().SetValue(StringResolver.DecodeString(-951329132), Path.GetDirectoryName(strFileName));
                _burner.Open(strFileName);
                UpdateImageInfo(_burner.GetFilePath());
                // The last file is recorded only after Open and UpdateImageInfo succeed.
                // InitializeView reopens it at startup if it still exists.
                AppSettings.GetInstance().SetValue(StringResolver.DecodeString(-951329168), strFileName);
                AppSettings.GetInstance().Save();
            }
            catch (Exception ex)
            {
                // When Open throws, UpdateImageInfo is skipped, so the label and _fileName keep
                // their earlier values.
                ShowError(ex, StringResolver.DecodeString(-951329899));
            }
        }
    }

    private void SaveFileAs(object sender, EventArgs e)
    {
        // Disposed in the finally block, which also covers the early return when the dialog is
        // dismissed.
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        try
        {
            string imgDir = AppSettings.GetInstance().GetValue(StringResolver.DecodeString(-951329182));
            if (!Directory.Exists(imgDir))
            {
                imgDir = AppSettings.GetInstance().GetDefaultValue(StringResolver.DecodeString(-951329182));
            }
            saveFileDialog.CheckPathExists = true;
            // Offers the current file's name as the default name for the copy.
            saveFileDialog.FileName = Path.GetFileName(_burner.GetFilePath());
            saveFileDialog.InitialDirectory = imgDir;
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.ValidateNames = true;

            DialogResult result = saveFileDialog.ShowDialog(this);
            if (result != DialogResult.OK) { return; }

            try
            {
                String strFileName = saveFileDialog.FileName;

                // As in OpenFile, the folder is saved first, and the saved copy becomes the file
                // reopened on the next start.
                AppSettings.GetInstance().SetValue(StringResolver.DecodeString(-951329182), Path.GetDirectoryName(strFileName));
                // The label is rebuilt from the path the session reports after SaveAs, not from
                // the dialog's name.
                _burner.SaveAs(strFileName);
                UpdateImageInfo(_burner.GetFilePath());
                AppSettings.GetInstance().SetValue(StringResolver.DecodeString(-951329168), strFileName);
                AppSettings.GetInstance().Save();
            }
            catch (Exception ex)
            {
                ShowError(ex, StringResolver.DecodeString(-951329941));
            }
        }
        finally
        {
            saveFileDialog.Dispose();
        }
    }

    private void lstLog_DoubleClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Rebuilds the file description and sets _fileName, _isSaved and the file button. It runs
    /// after each open, save, startup restore and Processing state.
    /// </summary>
    private void UpdateImageInfo(string p_imgPath)
    {
        LogMessage(StringResolver.DecodeString(-951329983));

        _fileName = Path.GetFileName(p_imgPath);

        // An empty or null hash leaves the hash part out of the text.
        string strHash = PathInfo.ComputeHash(p_imgPath);

        StringBuilder infoBuilder = new StringBuilder(StringResolver.DecodeString(-951330680));

        if (!string.IsNullOrEmpty(strHash))
        {
            infoBuilder.Append(StringResolver.DecodeString(-951329959)).Append(strHash).Append(')');
        }

        infoBuilder.Append(StringResolver.DecodeString(-951330016)).Append(_fileName).Append('\'');

        // The label width minus one is the fitting limit. The returned width is the one used to
        // place the save button.
        float fltMessageWidth = ControlHelper.SetFittedText(lbl当前固件, infoBuilder.ToString(), lbl当前固件.Width - 1, true);

        // With unsaved changes, the file button turns into a save action placed just after the
        // fitted label text.
        if (_burner.IsFileReceived())
        {
            // Label Left 3 with a fitted width of 180.6 gives 188.6, which the cast makes 188.
            float fltButtonLeft = lbl当前固件.Left + fltMessageWidth + 5f;
            btnFileAction.Left = (int)fltButtonLeft;
            btnFileAction.Text = StringResolver.DecodeString(-951330003);
            btnFileAction.BackColor = Color.CornflowerBlue;
            btnFileAction.Visible = true;
            _isSaved = false;
        }
        else
        {
            btnFileAction.Visible = false;
            _isSaved = true;
        }

        LogMessage(StringResolver.DecodeString(-951329989));
    }

    /// <summary>
    /// Every log line goes through here. Adding scrolls the list so the newest line stays visible.
    /// </summary>
    private void LogMessage(string p_message)
    {
        // A null message clears the log. The job starters use this to begin each run with an empty
        // list.
        if (p_message == null)
        {
            lstLog.Items.Clear();
            return;
        }
        lstLog.Items.Add(p_message);
        ScrollToBottom(lstLog);
    }

    private void ShowPortSettings(object sender, EventArgs e)
    {
        // Shown modally. The finally block disposes it however the dialog ends.
        PortSettingsForm portSettings = new PortSettingsForm();
        try
        {
            portSettings.ShowDialog(this);
        }
        finally
        {
            portSettings.Dispose();
        }
    }

    private void ShowError(Exception ex, string title)
    {
        // Only the exception's Message reaches the user, under the caller's title.
        MessageBox.Show(this, ex.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    private void btnFileAction_Click(object sender, EventArgs e)
    {
        // The button's role is read from its text. It matches the Open menu text only while no
        // change has switched it to the save action.
        if (btnFileAction.Text == StringResolver.DecodeString(-951328938))
        {
            OpenFile(null, null);
            return;
        }
        SaveFileAs(null, null);
    }

    /// <summary>
    /// The busy display is not reset here. It ends when the session reports its next state through
    /// OnStateChanged.
    /// </summary>
    private void ProgressCanceled(object sender, EventArgs e)
    {
        _burner.Cancel();
    }

    private void BurnStarted(object sender, EventArgs e)
    {
        // The IsRunning guard stops a second job. Check then offers to save changes before
        // sending.
        if (_burner.IsRunning()) { return; }
        if (Check() == false) { return; }

        // The busy display is shown before the job starts and is undone here only if starting
        // throws. Normal completion is handled by OnStateChanged.
        TurnProgressBar(true);
        try
        {
            // Clears the log, then writes the job's first line.
            LogMessage(null);
            LogMessage(StringResolver.DecodeString(-951330044));
            _burner.RequestSend();
        }
        catch (Exception ex)
        {
            LogMessage(ex.Message);
            TurnProgressBar(false);
        }
    }

    private void DownloadStarted(object sender, EventArgs e)
    {
        // Unlike BurnStarted, this path reaches Check only through OpenFile when no file is
        // loaded.
        if (_burner.IsRunning()) { return; }
        // A download with no file loaded first offers the open dialog, and it stops if no file was
        // chosen.
        if (string.IsNullOrEmpty(_fileName))
        {
            OpenFile(null, null);
            // Checked again, because a dismissed dialog or a failed Open leaves _fileName empty.
            if (string.IsNullOrEmpty(_fileName))
            {
                return;
            }
        }
        TurnProgressBar(true);
        try
        {
            LogMessage(null);
            // The file name is placed between two resource texts in the start message.
            LogMessage(StringResolver.DecodeString(-951330023) + _fileName + StringResolver.DecodeString(-951331607));
            _burner.RequestReceive();
        }
        catch (Exception ex)
        {
            LogMessage(ex.Message);
            TurnProgressBar(false);
        }
    }

    private void mnMainMenu_Paint(object sender, PaintEventArgs e)
    {
    }

    private void pbBurn_MouseEnter(object sender, EventArgs e)
    {
        // Hover image. MouseLeave restores the normal image.
        pbBurn.BackgroundImage = ImageResources.BurnButtonHover();
    }

    private void pbBurn_MouseLeave(object sender, EventArgs e)
    {
        pbBurn.BackgroundImage = ImageResources.BurnButton();
    }

    private void pbDownload_MouseEnter(object sender, EventArgs e)
    {
        // Hover image for download, undone by MouseLeave.
        pbDownload.BackgroundImage = ImageResources.DownloadButtonHover();
    }

    private void pbDownload_MouseLeave(object sender, EventArgs e)
    {
        pbDownload.BackgroundImage = ImageResources.DownloadButton();
    }

    private void tsmiOpen_MouseEnter(object sender, EventArgs e)
    {
        // White text while hovered, black after MouseLeave, matching the other menu items.
        tsmiOpen.ForeColor = Color.White;
    }

    private void tsmiOpen_MouseLeave(object sender, EventArgs e)
    {
        tsmiOpen.ForeColor = Color.Black;
    }

    private void tsmiSaveAs_MouseEnter(object sender, EventArgs e)
    {
        tsmiSaveAs.ForeColor = Color.White;
    }

    private void tsmiSaveAs_MouseLeave(object sender, EventArgs e)
    {
        tsmiSaveAs.ForeColor = Color.Black;
    }

    private void tsmiPortSettings_MouseEnter(object sender, EventArgs e)
    {
        tsmiPortSettings.ForeColor = Color.White;
    }

    private void tsmiPortSettings_MouseLeave(object sender, EventArgs e)
    {
        tsmiPortSettings.ForeColor = Color.Black;
    }

    private void SetControlsEnabled(bool p_isEnable)
    {
        // Sets every top-level control, including those the designer created disabled, to the same
        // enabled state.
        foreach (Control ctrl in Controls)
            ctrl.Enabled = p_isEnable;
    }

    private void pbLogo_Paint(object sender, PaintEventArgs e)
    {
        // Any drawing error is ignored, so a failed paint leaves the logo image without its text
        // instead of raising out of the paint handler.
        try
        {
            // The font, brush and format are created and disposed on every paint.
            using (Font font = new Font(StringResolver.DecodeString(-951331598), 11F, FontStyle.Regular))
            using (SolidBrush brush = new SolidBrush(Color.White))
            using (StringFormat format = new StringFormat())
            {
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
                // The text is centered on the logo, then moved 12 px right and 2 px up. For 192x41
                // the point is (96+12, 20-2) = (108, 18).
                PointF pf = new PointF(pbLogo.Width / 2, pbLogo.Height / 2);
                pf.X = pf.X + 12;
                pf.Y = pf.Y - 2;
                // The text drawn depends on _deviceConnected, so it changes with the image
                // OnDeviceConnectionChanged sets.
                e.Graphics.DrawString(_deviceConnected ? StringResolver.DecodeString(-951331629) : StringResolver.DecodeString(-951331586), font, brush, pf, format);
            }
        }
        catch
        {
        }
    }

    #endregion
}
