/*
 * Hosts a working area as a COM-visible Windows Forms control, with an HTML header in a browser, a
 * logo and error icon beside it, and a scrolling client panel below. Header content is loaded
 * through LoadNonClientContent. After that load, the browser's Navigating handler turns each user
 * click into one of two things: an execute request routed through the shell's event broker, or an
 * external web or mail launch. The Do* methods raise the public events so the host can supply
 * configuration and cached panel data or store it. The shell is created or received at
 * construction and is released by Dispose along with the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace SelteRix
{
    /// <summary>
    /// ShellContainer class implements ShellMate's Working Area management
    /// </summary>
    [Guid("E406C900-D8F3-3C26-B652-7A98DD7AEEF8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(IShellContainerEvents))]
    public class ShellContainer : UserControl
    {
        #region Events and delegates
        /// <summary>
        /// These delegates type the events exposed through IShellContainerEvents. The out
        /// parameters let the host hand a string back to the caller while the event is raised
        /// synchronously.
        /// </summary>
        public delegate void OnExecute(string linkCaption, string commandId, string commandData);
        public delegate void OnRequestConfiguration(out string workingAreaConfiguration);
        public delegate void OnRequestCachedData(string panelId, out string cachedData);
        public delegate void OnPersistCachedData(string panelId, string cachedData);

        /// <summary>
        /// This event is signalled by the working area when a user has clicked a link in the non-client
        /// area of the working area or clicked a custom pad button. The parameters to OnExecute are:
        /// linkCaption - the caption for the link, or the button, that the user clicked
        /// commandId - the id for the command for the menu pad item or context pad item
        /// commandData - the data supplied for the command
        /// </summary>
        public event OnExecute Execute;

        /// <summary>
        /// This event is signalled by the working area when it's being requested to configure itself. 
        /// </summary>
        public event OnRequestConfiguration RequestConfiguration;

        /// <summary>
        /// This event is signalled by the working area when an open version of itself is being requested
        /// </summary>
        public event OnRequestCachedData RequestCachedData;

        /// <summary>
        /// This event is signalled by the working area before it closes down to persist cached data.
        /// </summary>
        public event OnPersistCachedData PersistCachedData;

        #endregion

        #region Data Members
        /// <summary>
        /// This control owns the shell and disposes it in Dispose, including a shell passed to the
        /// second constructor.
        /// </summary>
        private WorkingAreaShell _Shell;
        /// <summary>
        /// True only from LoadNonClientContent until the next Navigating event. That lets the
        /// control's own content load, while every later navigation is treated as a user click.
        /// </summary>
        private bool _LoadingNonClientArea = false;
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel ClientArea;
        private System.Windows.Forms.Panel NonClientArea;
        private System.Windows.Forms.PictureBox SageLogo;
        private System.Windows.Forms.WebBrowser NonClientContent;
        private System.Windows.Forms.Label ErrorLabel;
        private System.Windows.Forms.ErrorProvider ShellErrorProvider;
        #endregion


        #region Constructors/ Destructors
        /// <summary>
        /// Default Constructor for ShellContainer frame
        /// </summary>
        public ShellContainer()
        {
            InitializeComponent();
            BackColor = System.Drawing.Color.White;

            // Created after InitializeComponent, so the child controls already exist when the
            // shell is given this control.
            _Shell = new WorkingAreaShell(this);
        }

        /// <summary>
        /// Constructor for ShellContainer frame accepting a WorkingAreaShell as an input
        /// </summary>
        public ShellContainer(WorkingAreaShell shell)
        {
            // Unlike the default constructor, this keeps the designer's Window background and
            // creates no shell. The supplied shell is still disposed with this control.
            InitializeComponent();

            _Shell = shell;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Provide access to the shell for this working area container
        /// </summary>
        public WorkingAreaShell Shell
        {
            get { return _Shell; }
        }

        /// <summary>
        /// Provide access to the client area panel control for this working area container
        /// </summary>
        internal Panel Client
        {
            get { return ClientArea; }
        }

        /// <summary>
        /// Provide access to the Logo image for this working area container
        /// </summary>
        internal Image Logo
        {
            get { return SageLogo.BackgroundImage; }
        }
        #endregion

        /// <summary>
        /// Load HTML content into non client area of this working area container
        /// </summary>
        /// <param name="content"></param>
        internal void LoadNonClientContent(string content)
        {
            // The flag must be set before DocumentText. Assigning DocumentText raises Navigating,
            // and the handler lets exactly that one navigation through and then clears the flag.
            _LoadingNonClientArea = true;

            NonClientContent.DocumentText = content;
        }


        /// <summary>
        /// Reference to the tabs control on the ShellContainer, if any.
        /// 
        /// The tabs control is used to arrange the working area even if it has only one tab.
        /// 
        /// When the Tabs property returns null, the working area will be arranged without 
        /// a tabs control.
        /// </summary>
        /// 
        public TabControl Tabs
        {
            get { return null; }
        }

        #region Exposed events
        /// <summary>
        /// This function raises an event to tell the consumer that a user has clicked a link in the non-client
        /// area of the working area or clicked a custom pad button. 
        /// </summary>
        /// <param name="linkCaption"> the caption for the link, or the button, that the user clicked </param>
        /// <param name="commandId">the id for the command for the menu pad item or context pad item </param>
        /// <param name="commandData">the data supplied for the command</param>
        public void DoExecute(string linkCaption, string commandId, string commandData)
        {
            if (Execute != null)
            {
                // BeginInvoke runs each handler asynchronously on a thread-pool thread, so this
                // call returns at once. A delegate with several handlers can't be begun as one.
                // The handlers must not touch this control's UI without marshalling.
                foreach (OnExecute handler in Execute.GetInvocationList())
                    handler.BeginInvoke(linkCaption, commandId, commandData, null, null);
            }
        }

        /// <summary>
        /// This function raises an event to tell the consumer that it should configure the working area. 
        /// </summary>
        public void DoRequestConfiguration(out string workingAreaConfiguration)
        {
            // The out value stays null when no handler is attached. With several handlers, the
            // value left by the last one invoked is what the caller receives.
            workingAreaConfiguration = null;

            if (RequestConfiguration != null)
            {
                RequestConfiguration(out workingAreaConfiguration);
            }
        }

        /// <summary>
        /// This function raises an event to request cached data from the application.
        /// </summary>
        internal void DoRequestCachedData(string panelId, out string cachedData)
        {
            // With no subscriber the cache for any panel comes back as null, so callers must treat
            // null as having no cached data.
            cachedData = null;

            if (RequestCachedData != null)
            {
                RequestCachedData(panelId, out cachedData);
            }
        }

        /// <summary>
        /// This function raises an event to give the application a chance to cache data.
        /// </summary>
        internal void DoPersistCachedData(string panelId, string cachedData)
        {
            // Raised synchronously, so the host has the data before this call returns. With no
            // subscriber the data is simply dropped.
            if (PersistCachedData != null)
            {
                PersistCachedData(panelId, cachedData);
            }
        }
        #endregion //Exposed events

        /// <summary>
        /// Show the given error on the error indicator of this working area container, or clear it when no error is given
        /// </summary>
        internal void SetErrorInfo(Exception error)
        {
            if (error != null)
            {
                // Only one level of inner exception is appended. For example, "Load failed"
                // wrapping "File not found" shows as "Load failed (File not found)".
                string errorMessage = error.Message;

                if (error.InnerException != null)
                {
                    errorMessage += " (" + error.InnerException.Message + ")";
                }

                // The icon is attached to ErrorLabel, a zero-width label anchored to the header's
                // top right, so it appears at that edge and shows the message on hover.
                ShellErrorProvider.SetError(ErrorLabel, errorMessage);
            }
            else
            {
                // Clear removes every error this provider shows, not only the one on ErrorLabel.
                ShellErrorProvider.Clear();
            }
        }

        #region ComRegistration
        [ComRegisterFunction]
        public static void ComRegister(Type t)
        {
            // The "B" format wraps the GUID in braces to form the CLSID key name. The key is
            // opened rather than created, so it must already exist when this runs.
            string sKey = "CLSID\\" + t.GUID.ToString("B");
            using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(sKey, true))
            {
                // The Control subkey marks the CLSID as an ActiveX control, and MiscStatus is
                // written as the default value exactly as given.
                rk.CreateSubKey("Control").Close();
                using (RegistryKey subKey = rk.CreateSubKey("MiscStatus"))
                    subKey.SetValue("", "131457");

                // CodeBase gives COM the assembly file's location, so the control can be loaded
                // from outside the global assembly cache.
                using (RegistryKey subKey = rk.CreateSubKey("InprocServer32"))
                    subKey.SetValue("CodeBase", t.Assembly.CodeBase);

                using (RegistryKey subKey = rk.CreateSubKey("Version"))
                {
                    Version v = t.Assembly.GetName().Version;
                    string sVer = string.Format("{0}.{1}", v.Major, v.Minor);
                    if (sVer == "0.0")
                        sVer = "1.0";
                    subKey.SetValue("", sVer);
                }
            }
        }

        [ComUnregisterFunction]
        public static void ComUnregister(Type t)
        {
            string sKey = "CLSID\\" + t.GUID.ToString("B");
            // Removes the whole CLSID subtree, including every key that ComRegister added.
            Registry.ClassesRoot.DeleteSubKeyTree(sKey);
        }
        #endregion

        #region Private Event handlers
        /// <summary>
        /// Every navigation after the content load is cancelled, so a click never replaces the
        /// header document. The URL instead becomes either a command or an external launch.
        /// </summary>
        private void NonClientContent_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!_LoadingNonClientArea)
            {
                //The navigation was triggered by the user.
                e.Cancel = true;

                //Handle the execute URL in some reasonable manner
                if (e.Url.Scheme == "sage")
                {
                    string commandData = e.Url.OriginalString.Substring(e.Url.Scheme.Length + 3);
                    commandData = commandData.Remove(commandData.Length - 1);

                    //Raise the execute event.
                    RaiseExecute(commandData);
                }
                else
                {
                    // Other links are opened by the default handler only when they are absolute
                    // http, https or mailto URLs and not local files. Anything else is ignored.
                    if (!e.Url.IsFile && IsBrowsableScheme(e.Url))
                    {
                        System.Diagnostics.Process.Start(e.Url.AbsoluteUri);
                    }
                }
            }

            // Clearing the flag here makes it one-shot. The logo stays hidden until the first
            // navigation, normally the content load, has happened.
            _LoadingNonClientArea = false;

            SageLogo.Show();
        }

        /// <summary>
        /// Determines whether the URL uses a web or mail scheme that may be opened by the default handler
        /// </summary>
        private static bool IsBrowsableScheme(Uri url)
        {
            // IsAbsoluteUri is checked first because reading Scheme on a relative Uri throws
            // InvalidOperationException.
            return url.IsAbsoluteUri
                && (url.Scheme == Uri.UriSchemeHttp
                    || url.Scheme == Uri.UriSchemeHttps
                    || url.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// Raises an execute event by firing the event in the shells Event Broker
        /// </summary>
        /// <param name="commandData"></param>
        private void RaiseExecute(string commandData)
        {
            // Header links carry only command data, and caption and id are left empty. DoExecute,
            // by contrast, passes all three values straight to the Execute event.
            ExecuteEventArgs args = new ExecuteEventArgs();
            args.LinkCaption = "";
            args.CommandId = "";
            args.CommandData = commandData;

            // The event goes through the shell's "Events" service instead of this control's
            // Execute event, so the broker decides who receives "Execute".
            EventBroker broker = (EventBroker)_Shell.Services["Events"];
            broker.FireEvent("Execute", _Shell, args);
        }
        #endregion

        #region IDispose
        protected override void Dispose(bool disposing)
        {
            // The shell is disposed first, before the child components and the base control, but
            // not from the finalizer (disposing false), where it may be finalized already.
            if (disposing)
                _Shell.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// A 65-pixel header docked at the top holds the browser and the logo, which is docked
        /// right and starts hidden. The client panel starts at y 65 and is anchored on all sides so
        /// it fills the rest. The browser has its context menu, shortcuts and drag-drop switched
        /// off, and its Navigating event goes to the handler above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShellContainer));
            this.ClientArea = new System.Windows.Forms.Panel();
            this.NonClientArea = new System.Windows.Forms.Panel();
            this.ErrorLabel = new System.Windows.Forms.Label();
            this.NonClientContent = new System.Windows.Forms.WebBrowser();
            this.SageLogo = new System.Windows.Forms.PictureBox();
            this.ShellErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.NonClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SageLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShellErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ClientArea
            // 
            this.ClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ClientArea.AutoScroll = true;
            this.ClientArea.BackColor = System.Drawing.SystemColors.Window;
            this.ClientArea.Location = new System.Drawing.Point(0, 65);
            this.ClientArea.Name = "ClientArea";
            this.ClientArea.Size = new System.Drawing.Size(600, 335);
            this.ClientArea.TabIndex = 3;
            // 
            // NonClientArea
            // 
            this.NonClientArea.BackColor = System.Drawing.SystemColors.Window;
            this.NonClientArea.Controls.Add(this.ErrorLabel);
            this.NonClientArea.Controls.Add(this.NonClientContent);
            this.NonClientArea.Controls.Add(this.SageLogo);
            this.NonClientArea.Dock = System.Windows.Forms.DockStyle.Top;
            this.NonClientArea.Location = new System.Drawing.Point(0, 0);
            this.NonClientArea.Name = "NonClientArea";
            this.NonClientArea.Size = new System.Drawing.Size(600, 65);
            this.NonClientArea.TabIndex = 2;
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.Location = new System.Drawing.Point(584, 46);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new System.Drawing.Size(0, 13);
            this.ErrorLabel.TabIndex = 4;
            // 
            // NonClientContent
            // 
            this.NonClientContent.AllowWebBrowserDrop = false;
            this.NonClientContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.NonClientContent.IsWebBrowserContextMenuEnabled = false;
            this.NonClientContent.Location = new System.Drawing.Point(5, 0);
            this.NonClientContent.Margin = new System.Windows.Forms.Padding(0);
            this.NonClientContent.MinimumSize = new System.Drawing.Size(20, 20);
            this.NonClientContent.Name = "NonClientContent";
            this.NonClientContent.ScrollBarsEnabled = false;
            this.NonClientContent.Size = new System.Drawing.Size(510, 65);
            this.NonClientContent.TabIndex = 5;
            this.NonClientContent.TabStop = false;
            this.NonClientContent.WebBrowserShortcutsEnabled = false;
            this.NonClientContent.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.NonClientContent_Navigating);
            // 
            // SageLogo
            // 
            this.SageLogo.BackColor = System.Drawing.SystemColors.Window;
            this.SageLogo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SageLogo.BackgroundImage")));
            this.SageLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.SageLogo.Dock = System.Windows.Forms.DockStyle.Right;
            this.SageLogo.InitialImage = null;
            this.SageLogo.Location = new System.Drawing.Point(499, 0);
            this.SageLogo.Name = "SageLogo";
            this.SageLogo.Size = new System.Drawing.Size(101, 65);
            this.SageLogo.TabIndex = 3;
            this.SageLogo.TabStop = false;
            this.SageLogo.Visible = false;
            // 
            // ShellErrorProvider
            // 
            this.ShellErrorProvider.ContainerControl = this;
            // 
            // ShellContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.NonClientArea);
            this.Controls.Add(this.ClientArea);
            this.DoubleBuffered = true;
            this.Name = "ShellContainer";
            this.Size = new System.Drawing.Size(600, 400);
            this.NonClientArea.ResumeLayout(false);
            this.NonClientArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SageLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShellErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
