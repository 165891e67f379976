/*
 * Draws a framed dashboard panel with a title bar, a client area and a custom gradient border. It
 * lets hosts show a loading animation, an error, or a refresh button whose tooltips ask
 * subscribers for text. Showing and hiding the loading state toggle the title-bar and client-area
 * controls together. The spinner image is animated through ImageAnimator, whose frame callback
 * invalidates the control so OnPaint draws the next frame. Calls from other threads are marshalled
 * to the UI thread with Invoke. Because HideLoadingProgress clears the error icon, an error must
 * be set after loading is hidden to stay visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Reflection;
using System.IO;

namespace SelteRix
{
    public class PanelFrame : UserControl, IPanelFrame
    {
        #region Public Event Handlers

        /// <summary>
        /// Raised when the pointer enters the refresh button; the handler's out value becomes the
        /// tooltip text. With several subscribers, only the last handler's value is kept.
        /// </summary>
        public event OnRequestCacheInformation RequestCacheInformation;
        public delegate void OnRequestCacheInformation(out string cacheInformation);

        /// <summary>
        /// Raised when the refresh button is clicked; the frame only forwards the click and leaves
        /// reloading and the loading state to the subscriber.
        /// </summary>
        public event OnRefreshCachedData RefreshCachedData;
        public delegate void OnRefreshCachedData();

        /// <summary>
        /// Raised when the pointer enters the title; a null result means no tooltip is shown.
        /// </summary>
        public event OnRequestPanelInformation RequestPanelInformation;
        public delegate void OnRequestPanelInformation(out string panelInformation);

        // this event is used internally
        private delegate void OnSetErrorInfo(Exception error);

        #endregion

        /// <summary>
        /// Shared by every frame: the blend is built by the first constructor call and reused by
        /// all later instances.
        /// </summary>
        private static ColorBlend BorderGradientBlend;
        private static Image Spin;
        private static readonly object SpinLock = new object();

        bool _SupportsRefresh;
        /// <summary>
        /// Guards against repeated show or hide calls, and tells OnPaint whether to draw the
        /// spinner frame.
        /// </summary>
        bool _Loading;
        Thread _SpinningThread;

        public PanelFrame()
        {
            _Loading = false;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
            Title.BackColor = Color.Transparent;
            LoadingLabel.Text = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LoadingLabel);

            // Only the first instance builds the blend; the three colours map to positions 0, 0.2
            // and 1 of the path gradient.
            if (BorderGradientBlend == null)
            {
                // select frame shadow gradient color
                BorderGradientBlend = new ColorBlend(3);
                Color[] colors = new Color[3];
                Color darker = ColorTranslator.FromHtml("#675C53");
                colors[0] = Color.WhiteSmoke;
                colors[1] = darker;
                colors[2] = Color.Black;
                float[] positions = new float[3];
                positions[0] = 0.0f;
                positions[1] = 0.2f;
                positions[2] = 1.0f;
                BorderGradientBlend.Colors = colors;
                BorderGradientBlend.Positions = positions;
            }

        }

        // sets the error message to be displayed to the user
        public void SetErrorInfo(Exception error)
        {
            // Control members may only be touched on the UI thread, so calls from other threads
            // are re-sent through Invoke below.
            if (!InvokeRequired)
            {
                // Errors not flagged "TemporaryException" in Data are shown in full: the outer
                // message in the description label and the chained inner messages on the title's
                // error icon.
                if (!error.Data.Contains(WorkingAreaShell.RecoverableExceptionId))
                {
                    // Reads the first two inner exceptions directly, so such an error must be
                    // wrapped at least twice. With messages "A", "B", "C" for the first, second
                    // and third inner exceptions, the icon text is "A\nB (C)".
                    string errorMessage = error.InnerException.Message;
                    errorMessage += "\n" + error.InnerException.InnerException.Message;
                    if (error.InnerException.InnerException.InnerException != null)
                    {
                        errorMessage += " (" + error.InnerException.InnerException.InnerException.Message + ")";
                    }

                    // Uses the same title-bar colour as loading, so an error stays marked after
                    // HideLoadingProgress restores white.
                    NonClientArea.BackColor = SystemColors.ButtonFace;
                    ErrorDescription.Visible = true;
                    ErrorDescription.Text = error.Message;
                    PanelErrorProvider.SetError(Title, errorMessage);
                }
                else
                {
                    // Temporary errors only set the icon; for outer "Timeout" and inner "net
                    // down", the tip reads "Timeout (net down)".
                    ErrorDescription.Visible = false;
                    string errorMessage = error.Message;
                    if (error.InnerException != null)
                    {
                        errorMessage += " (" + error.InnerException.Message + ")";
                    }
                    PanelErrorProvider.SetError(Title, errorMessage);
                }
            }
            else
            {
                // Invoke blocks until the UI thread has run SetErrorInfo with the same exception.
                OnSetErrorInfo callback = new OnSetErrorInfo(SetErrorInfo);
                Invoke(callback, new object[] { error });
            }
        }

        #region Public Properties

        /// <summary>
        /// Maps to the title label text, so setting Name changes the caption drawn in the title
        /// bar.
        /// </summary>
        public string Name
        {
            get
            {
                return Title.Text;
            }

            set
            {
                Title.Text = value;
            }
        }

        /// <summary>
        /// The panel that hosts add their content to; it also holds the loading and error controls.
        /// </summary>
        public Panel Client
        {
            get
            {
                return ClientArea;
            }
        }

        /// <summary>
        /// The setter shows or hides the button at once, and HideLoadingProgress restores the
        /// button from this value.
        /// </summary>
        public bool SupportsRefresh
        {
            get
            {
                return _SupportsRefresh;
            }
            set
            {
                _SupportsRefresh = value;
                DoRefresh.Visible = value;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing if loading is already shown, so repeated calls do not start extra animation
        /// threads.
        /// </summary>
        public void ShowLoadingProgress()
        {
            if (!InvokeRequired)
            {
                if (!_Loading)
                {
                    _Loading = true;
                    DoRefresh.Visible = false;
                    ErrorDescription.Visible = false;
                    LoadingLabel.Visible = true;
                    LoadingProgress.Visible = true;
                    NonClientArea.BackColor = SystemColors.ButtonFace;
                    // The thread loads the spinner and registers it with ImageAnimator; later
                    // frames come from the animator's callbacks.
                    _SpinningThread = new Thread(RunAnimation);
                    _SpinningThread.Start();
                    // Repaints right away so the border and spinner appear without waiting for the
                    // message queue.
                    Refresh();
                }
            }
            else
            {
                Invoke(new MethodInvoker(ShowLoadingProgress));
            }
        }

        /// <summary>
        /// Reverses ShowLoadingProgress only while loading; calling it when not loading changes
        /// nothing.
        /// </summary>
        public void HideLoadingProgress()
        {
            if (!InvokeRequired)
            {
                if (_Loading)
                {
                    _Loading = false;
                    _SpinningThread.Abort();
                    // Stops the frame callbacks that RunAnimation registered; ShowLoadingProgress
                    // registers them again.
                    ImageAnimator.StopAnimate(Spin, new EventHandler(OnFrameChanged));
                    NonClientArea.BackColor = System.Drawing.Color.White;
                    DoRefresh.Visible = _SupportsRefresh;
                    LoadingLabel.Visible = false;
                    LoadingProgress.Visible = false;
                    ErrorDescription.Visible = false;
                    // Also removes any error icon, so SetErrorInfo must be called after this to
                    // keep an error visible.
                    PanelErrorProvider.Clear();
                    Refresh();
                }
            }
            else
            {
                Invoke(new MethodInvoker(HideLoadingProgress));
            }
        }

        #region Modified OnPaint

        /// <summary>
        /// Paints the rounded border on every repaint, and while loading also draws the current
        /// spinner frame.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // select paint target
            Graphics g = e.Graphics;

            // set high quality rendering
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // create a path for the stroke
            GraphicsPath strokePath = new GraphicsPath();
            // Four 4-pixel bands along the edges plus four corner pies form the rounded border;
            // Winding fill merges the overlaps into one shape.
            strokePath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
            strokePath.AddRectangle(new Rectangle(0, 4, 4, Height - 8));
            strokePath.AddRectangle(new Rectangle(4, 0, Width - 8, 4));
            strokePath.AddRectangle(new Rectangle(Width - 5, 4, 4, Height - 8));
            strokePath.AddRectangle(new Rectangle(4, Height - 5, Width - 8, 4));
            strokePath.AddPie(new Rectangle(0, 0, 8, 8), 270, 360);
            strokePath.AddPie(new Rectangle(Width - 9, Height - 9, 8, 8), 0, 90);
            strokePath.AddPie(new Rectangle(0, Height - 9, 8, 8), 90, 180);
            strokePath.AddPie(new Rectangle(Width - 9, 0, 8, 8), 180, 270);

            // this path defines the render area
            GraphicsPath renderArea = new GraphicsPath();
            renderArea.AddRectangle(new Rectangle(0, 0, Width, Height));

            // The brush spans the whole control, so colours run from the outer edge (position 0)
            // towards the centre (position 1). The thin border therefore shows mostly the first
            // part of the blend.
            PathGradientBrush pg = new PathGradientBrush(renderArea);
            pg.InterpolationColors = BorderGradientBlend;

            // paint the stroke
            g.FillPath(pg, strokePath);
            pg.Dispose();
            renderArea.Dispose();
            strokePath.Dispose();

            // OnFrameChanged invalidates the control, which leads here, so each animator tick
            // advances and draws one frame.
            if (_Loading)
            {
                // always update the frames to advance in the animation
                ImageAnimator.UpdateFrames();

                // draw animation on the loading progress picture box surface
                try
                {
                    // Draws straight onto the picture box, and drawing errors are ignored so
                    // painting goes on.
                    using (Graphics spin = LoadingProgress.CreateGraphics())
                    {
                        spin.DrawImage(Spin, new Point(0, 0));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Keeps the loading label 8 pixels above and the spinner 8 pixels below the vertical
        /// middle. With the 397x199 designer size, the label top is 91 and the 16-pixel spinner
        /// sits at top 107, left 190.
        /// </summary>
        private void ClientArea_Resize(object sender, EventArgs e)
        {
            LoadingLabel.Top = (ClientArea.Height / 2) - 8;
            LoadingLabel.Left = (ClientArea.Width - LoadingLabel.Width) / 2;
            LoadingProgress.Top = (ClientArea.Height / 2) + 8;
            LoadingProgress.Left = (ClientArea.Width - LoadingProgress.Width) / 2;
        }

        /// <summary>
        /// Runs on the thread started by ShowLoadingProgress; the static Spin is loaded only once
        /// and shared.
        /// </summary>
        private void RunAnimation()
        {
            // select which file to load; frames starting to load together load it once
            lock (SpinLock)
            {
                if (Spin == null)
                {
                    Assembly a = Assembly.GetExecutingAssembly();
                    // The GIF is read from a resource embedded in this assembly.
                    Stream s = a.GetManifestResourceStream("SelteRix.Spin.gif");
                    Spin = Image.FromStream(s);
                }
            }

            // start the animation
            try
            {
                // Animate returns after registering; frames then advance on ImageAnimator's own
                // timing through OnFrameChanged.
                ImageAnimator.Animate(Spin, new EventHandler(OnFrameChanged));
            }
            catch (Exception)
            {
            }
        }

        private void OnFrameChanged(Object o, EventArgs e)
        {
            // force repaint
            Invalidate();
        }

        /// <summary>
        /// DoRefreshNormal and DoRefreshHover are hidden off-screen boxes that only hold the two
        /// button images swapped here.
        /// </summary>
        private void DoRefresh_MouseLeave(object sender, EventArgs e)
        {
            DoRefresh.Image = DoRefreshNormal.Image;
            CacheDetailsTip.Hide(DoRefresh);
        }

        private void DoRefresh_MouseEnter(object sender, EventArgs e)
        {
            DoRefresh.Image = DoRefreshHover.Image;

            CacheDetailsTip.ToolTipTitle = Title.Text;

            // fill-up tool-tip information
            string tip = null;
            // Without a subscriber the tip stays null and falls back to the localized "no cache
            // information" text.
            if (RequestCacheInformation != null)
                RequestCacheInformation(out tip);

            if (tip == null)
                tip = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.NoCacheInformation);

            CacheDetailsTip.Show(tip, DoRefresh);
        }

        /// <summary>
        /// Without a subscriber a click does nothing.
        /// </summary>
        private void DoRefresh_Click(object sender, EventArgs e)
        {
            if (RefreshCachedData != null)
                RefreshCachedData();
        }

        private void Title_MouseEnter(object sender, EventArgs e)
        {
            CacheDetailsTip.ToolTipTitle = Title.Text;
            string tip = null;
            if (RequestPanelInformation != null)
                RequestPanelInformation(out tip);
            // Unlike the refresh tooltip there is no fallback, so the title shows a tip only when
            // a subscriber supplies text.
            if (tip != null)
                CacheDetailsTip.Show(tip, Title);
        }

        private void Title_MouseLeave(object sender, EventArgs e)
        {
            CacheDetailsTip.Hide(Title);
        }

        #region Boilerplate Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelFrame));
            this.ClientArea = new System.Windows.Forms.Panel();
            this.ErrorDescription = new System.Windows.Forms.Label();
            this.LoadingProgress = new System.Windows.Forms.PictureBox();
            this.LoadingLabel = new System.Windows.Forms.Label();
            this.Title = new System.Windows.Forms.Label();
            this.PanelErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.NonClientArea = new System.Windows.Forms.Panel();
            this.DoRefreshNormal = new System.Windows.Forms.PictureBox();
            this.DoRefreshHover = new System.Windows.Forms.PictureBox();
            this.DoRefresh = new System.Windows.Forms.PictureBox();
            this.CacheDetailsTip = new System.Windows.Forms.ToolTip(this.components);
            this.ClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LoadingProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PanelErrorProvider)).BeginInit();
            this.NonClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshNormal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshHover)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefresh)).BeginInit();
            this.SuspendLayout();
            // 
            // ClientArea
            // 
            this.ClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ClientArea.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.ClientArea.Controls.Add(this.ErrorDescription);
            this.ClientArea.Controls.Add(this.LoadingProgress);
            this.ClientArea.Controls.Add(this.LoadingLabel);
            this.ClientArea.Location = new System.Drawing.Point(4, 24);
            this.ClientArea.Margin = new System.Windows.Forms.Padding(0);
            this.ClientArea.Name = "ClientArea";
            this.ClientArea.Size = new System.Drawing.Size(397, 199);
            this.ClientArea.TabIndex = 1;
            this.ClientArea.Resize += new System.EventHandler(this.ClientArea_Resize);
            // 
            // ErrorDescription
            // 
            this.ErrorDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ErrorDescription.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ErrorDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this.ErrorDescription.Location = new System.Drawing.Point(18, 16);
            this.ErrorDescription.Name = "ErrorDescription";
            this.ErrorDescription.Size = new System.Drawing.Size(362, 53);
            this.ErrorDescription.TabIndex = 3;
            this.ErrorDescription.Visible = false;
            // 
            // LoadingProgress
            // 
            this.LoadingProgress.Location = new System.Drawing.Point(177, 111);
            this.LoadingProgress.Name = "LoadingProgress";
            this.LoadingProgress.Size = new System.Drawing.Size(16, 16);
            this.LoadingProgress.TabIndex = 2;
            this.LoadingProgress.TabStop = false;
            this.LoadingProgress.Visible = false;
            // 
            // LoadingLabel
            // 
            this.LoadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LoadingLabel.AutoSize = true;
            this.LoadingLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoadingLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LoadingLabel.Location = new System.Drawing.Point(156, 95);
            this.LoadingLabel.Name = "LoadingLabel";
            this.LoadingLabel.Size = new System.Drawing.Size(69, 14);
            this.LoadingLabel.TabIndex = 1;
            this.LoadingLabel.Text = "A carregar...";
            this.LoadingLabel.Visible = false;
            // 
            // Title
            // 
            this.Title.AutoSize = true;
            this.Title.BackColor = System.Drawing.Color.White;
            this.Title.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Title.ForeColor = System.Drawing.Color.DimGray;
            this.Title.Location = new System.Drawing.Point(2, 2);
            this.Title.Name = "Title";
            this.Title.Size = new System.Drawing.Size(0, 16);
            this.Title.TabIndex = 2;
            this.Title.MouseLeave += new System.EventHandler(this.Title_MouseLeave);
            this.Title.MouseEnter += new System.EventHandler(this.Title_MouseEnter);
            // 
            // PanelErrorProvider
            // 
            this.PanelErrorProvider.ContainerControl = this;
            // 
            // NonClientArea
            // 
            this.NonClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.NonClientArea.BackColor = System.Drawing.Color.White;
            this.NonClientArea.Controls.Add(this.DoRefreshNormal);
            this.NonClientArea.Controls.Add(this.DoRefreshHover);
            this.NonClientArea.Controls.Add(this.DoRefresh);
            this.NonClientArea.Controls.Add(this.Title);
            this.NonClientArea.Location = new System.Drawing.Point(4, 4);
            this.NonClientArea.Name = "NonClientArea";
            this.NonClientArea.Size = new System.Drawing.Size(397, 20);
            this.NonClientArea.TabIndex = 4;
            // 
            // DoRefreshNormal
            // 
            this.DoRefreshNormal.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DoRefreshNormal.BackColor = System.Drawing.Color.Transparent;
            this.DoRefreshNormal.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoRefreshNormal.Image = ((System.Drawing.Image)(resources.GetObject("DoRefreshNormal.Image")));
            this.DoRefreshNormal.Location = new System.Drawing.Point(-50, -50);
            this.DoRefreshNormal.Name = "DoRefreshNormal";
            this.DoRefreshNormal.Padding = new System.Windows.Forms.Padding(2);
            this.DoRefreshNormal.Size = new System.Drawing.Size(20, 20);
            this.DoRefreshNormal.TabIndex = 5;
            this.DoRefreshNormal.TabStop = false;
            // 
            // DoRefreshHover
            // 
            this.DoRefreshHover.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DoRefreshHover.BackColor = System.Drawing.Color.Transparent;
            this.DoRefreshHover.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoRefreshHover.Image = ((System.Drawing.Image)(resources.GetObject("DoRefreshHover.Image")));
            this.DoRefreshHover.Location = new System.Drawing.Point(-50, -50);
            this.DoRefreshHover.Name = "DoRefreshHover";
            this.DoRefreshHover.Padding = new System.Windows.Forms.Padding(2);
            this.DoRefreshHover.Size = new System.Drawing.Size(20, 20);
            this.DoRefreshHover.TabIndex = 4;
            this.DoRefreshHover.TabStop = false;
            this.DoRefreshHover.Visible = false;
            // 
            // DoRefresh
            // 
            this.DoRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DoRefresh.BackColor = System.Drawing.Color.Transparent;
            this.DoRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoRefresh.Image = ((System.Drawing.Image)(resources.GetObject("DoRefresh.Image")));
            this.DoRefresh.Location = new System.Drawing.Point(377, 0);
            this.DoRefresh.Name = "DoRefresh";
            this.DoRefresh.Padding = new System.Windows.Forms.Padding(2);
            this.DoRefresh.Size = new System.Drawing.Size(20, 20);
            this.DoRefresh.TabIndex = 3;
            this.DoRefresh.TabStop = false;
            this.DoRefresh.MouseLeave += new System.EventHandler(this.DoRefresh_MouseLeave);
            this.DoRefresh.Click += new System.EventHandler(this.DoRefresh_Click);
            this.DoRefresh.MouseEnter += new System.EventHandler(this.DoRefresh_MouseEnter);
            // 
            // CacheDetailsTip
            // 
            this.CacheDetailsTip.AutomaticDelay = 0;
            this.CacheDetailsTip.AutoPopDelay = 0;
            this.CacheDetailsTip.InitialDelay = 5;
            this.CacheDetailsTip.ReshowDelay = 5;
            this.CacheDetailsTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // PanelFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.NonClientArea);
            this.Controls.Add(this.ClientArea);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.OliveDrab;
            base.Name = "PanelFrame";
            this.Size = new System.Drawing.Size(405, 227);
            this.ClientArea.ResumeLayout(false);
            this.ClientArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LoadingProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PanelErrorProvider)).EndInit();
            this.NonClientArea.ResumeLayout(false);
            this.NonClientArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshNormal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshHover)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefresh)).EndInit();
            this.ResumeLayout(false);

        }
        
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel ClientArea;
        private System.Windows.Forms.Label Title;
        private System.Windows.Forms.Label LoadingLabel;
        private System.Windows.Forms.PictureBox LoadingProgress;
        private System.Windows.Forms.ErrorProvider PanelErrorProvider;
        private System.Windows.Forms.Label ErrorDescription;
        private System.Windows.Forms.Panel NonClientArea;
        private System.Windows.Forms.PictureBox DoRefresh;
        private System.Windows.Forms.ToolTip CacheDetailsTip;
        /// <summary>
        /// Placed at -50,-50 so it is never seen; it only supplies the normal image for the hover
        /// swap.
        /// </summary>
        private System.Windows.Forms.PictureBox DoRefreshNormal;
        private System.Windows.Forms.PictureBox DoRefreshHover;

        #endregion
    }
}
