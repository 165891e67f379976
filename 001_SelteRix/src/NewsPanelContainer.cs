/*
 * User control wrapping a WebBrowser that shows rendered news HTML and keeps clicked links out of
 * it. LoadNews sets a flag so that the navigation caused by new document text goes through; any
 * later navigation is cancelled. Cancelled http, https and mailto links are opened with the
 * system's default handler. LoadingCompleted is raised on every DocumentCompleted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Diagnostics;

namespace SelteRix
{
    public class NewsPanelContainer : UserControl
    {
        private IContainer components;
        private WebBrowser NewsBrowser;
        private bool _LoadingNews;
        private string _NewsHtml;

        public delegate void OnLoadingCompleted();

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.NewsBrowser = new WebBrowser();
            this.SuspendLayout();
            this.NewsBrowser.AllowWebBrowserDrop = false;
            this.NewsBrowser.Dock = DockStyle.Fill;
            this.NewsBrowser.IsWebBrowserContextMenuEnabled = false;
            this.NewsBrowser.Location = new Point(0, 0);
            this.NewsBrowser.MinimumSize = new Size(20, 20);
            this.NewsBrowser.Name = "NewsBrowser";
            this.NewsBrowser.Size = new Size(438, 200);
            this.NewsBrowser.TabIndex = 0;
            this.NewsBrowser.TabStop = false;
            this.NewsBrowser.WebBrowserShortcutsEnabled = false;
            this.NewsBrowser.Navigating += new WebBrowserNavigatingEventHandler(FeedBrowser_Navigating);
			this.NewsBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(FeedBrowser_DocumentCompleted);
			this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoValidate = AutoValidate.EnablePreventFocusChange;
			this.Controls.Add(this.NewsBrowser);
            this.DoubleBuffered = true;
            this.Name = "NewsPanelContainer";
            this.Size = new Size(438, 200);
            this.ResumeLayout(false);
        }

		public event OnLoadingCompleted LoadingCompleted;

		public NewsPanelContainer()
        {
            InitializeComponent();
        }
                      
        public void LoadNews(string newsHtml)
        {
            // The flag lets exactly one navigation, the one for the new document text, go ahead;
            // Navigating resets it.
            _LoadingNews = true;
            _NewsHtml = newsHtml;
			NewsBrowser.DocumentText = newsHtml;
		}

        /// <summary>
        /// The HTML last handed to the browser by LoadNews (null before the first); kept here
        /// because a WebBrowser without a rendering engine, as under Mono, keeps no document.
        /// </summary>
        public string NewsHtml
        {
            get { return _NewsHtml; }
        }

		private void FeedBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
            if (!_LoadingNews)
            {
                e.Cancel = true;
    			// File addresses and other schemes are cancelled without opening anything.
    			if (!e.Url.IsFile && IsExternalLink(e.Url))
                {
                    Process.Start(e.Url.AbsoluteUri);
                }
            }
            // reset control to intercept menu commands
            _LoadingNews = false;
        }

		private static bool IsExternalLink(Uri url)
		{
			// Relative addresses count as internal, because IsAbsoluteUri is false.
			return url.IsAbsoluteUri
				&& (url.Scheme == Uri.UriSchemeHttp
					|| url.Scheme == Uri.UriSchemeHttps
					|| url.Scheme == Uri.UriSchemeMailto);
		}

		private void FeedBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			if (LoadingCompleted != null)
				LoadingCompleted();
		}
	}
}
