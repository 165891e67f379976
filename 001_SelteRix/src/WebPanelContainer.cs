/*
 * Hosts a docked WebBrowser that loads a given address and reports back through two events. Any
 * navigation whose URL scheme is sage is cancelled, and its absolute URI is passed to Execute
 * instead of being loaded. LoadingCompleted is raised each time the browser finishes a document.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SelteRix
{
    public class WebPanelContainer : System.Windows.Forms.UserControl
    {
        System.Windows.Forms.WebBrowser WebBrowser;
        System.ComponentModel.Container components = null;
        string _SiteUri;

        public event OnLoadingCompleted LoadingCompleted;
        public event OnExecute Execute;
        public delegate void OnLoadingCompleted();
        public delegate void OnExecute(string commandData);

        public WebPanelContainer()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
        }

        public void LoadSite(string siteUri)
        {
            _SiteUri = siteUri;
            WebBrowser.Navigate(siteUri);
        }

        /// <summary>
        /// The address last handed to the browser by LoadSite (null before the first); kept here
        /// because a WebBrowser without a rendering engine, as under Mono, keeps no address.
        /// </summary>
        public string SiteUri
        {
            get { return _SiteUri; }
        }

        void WebBrowser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.Scheme == "sage")
            {
                e.Cancel = true;
                // Subscribers receive the whole absolute URI, scheme included, as the command
                // data. With no subscriber, the cancelled navigation simply does nothing.
                if (Execute != null) Execute(e.Url.AbsoluteUri);
            }
        }

        void WebBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Raised once per DocumentCompleted, which the WebBrowser can fire more than once for
            // a page with frames.
            if (LoadingCompleted != null) LoadingCompleted();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WebBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // WebBrowser
            // 
            this.WebBrowser.AllowWebBrowserDrop = false;
            this.WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowser.Location = new System.Drawing.Point(0, 0);
            this.WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowser.Name = "WebBrowser";
            this.WebBrowser.Size = new System.Drawing.Size(438, 200);
            this.WebBrowser.TabIndex = 0;
            this.WebBrowser.TabStop = false;
            this.WebBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.WebBrowser_Navigating);
            this.WebBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser_DocumentCompleted);
            // 
            // WebPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.WebBrowser);
            this.DoubleBuffered = true;
            this.Name = "WebPanelContainer";
            this.Size = new System.Drawing.Size(438, 200);
            this.ResumeLayout(false);

        }
    }
}
