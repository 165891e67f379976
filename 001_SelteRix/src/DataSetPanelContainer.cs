/*
 * Hosts a WebBrowser whose content is loaded on purpose with LoadDocument. Every later navigation,
 * such as a clicked link, is cancelled and turned into an Execute event. The _LoadingDocument flag
 * lets exactly the one navigation started by LoadDocument through. Only links with the custom
 * scheme checked in Browser_Navigating raise Execute; the others are simply cancelled.
 * LoadingCompleted fires for each finished document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static SelteRix.WorkingAreaShell;

namespace SelteRix
{
    public class DataSetPanelContainer : UserControl
    {
        #region Private member variables

        /// <summary>
        /// Set by LoadDocument and cleared by the next Navigating event, so only one navigation is
        /// allowed through per load.
        /// </summary>
        private Boolean _LoadingDocument;

        #endregion

        #region public event handlers

        /// <summary>
        /// Raised when the browser has finished loading a document.
        /// </summary>

        public event OnLoadingCompleted LoadingCompleted;
        public delegate void OnLoadingCompleted();

        /// <summary>
        /// Just handle the event where user has clicked a link.
        /// </summary>

        public event OnExecute Execute;
        public delegate void OnExecute(string linkCaption, string commandData);

        #endregion

        /// <summary>
        /// The address LoadDocument last handed to the browser (a browser without an engine keeps none).
        /// </summary>
        public string LoadedDocument { get; private set; }

        public DataSetPanelContainer()
        {
            InitializeComponent();
        }

        public void LoadDocument(string documentUri)
        {
            // We have to initiate navigation in-process
            // because we want to handle postbacks.

            _LoadingDocument = true;
            LoadedDocument = documentUri;
            // Navigating fires while the flag is still set, so this navigation is allowed and
            // clears the flag.
            Browser.Navigate(documentUri);
        }

        // Handles event raised when the browser tries navigating to a new URL.
        // If we are loading content, continue.
        // Otherwise, cancel the navigation, parse the URL and raise the Execute event.
        void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Any navigation not started by LoadDocument is cancelled, so the page itself never
            // moves away.
            if (!_LoadingDocument)
            {
                e.Cancel = true;

                // Links with any other scheme are cancelled without raising Execute.
                if (e.Url.Scheme == "sage")
                {
                    // The first path segment is the caption; when more segments follow, it still
                    // ends with "/", which is removed below.
                    string linkCaption = e.Url.Segments[0];

                    // the command format must be the same as for grid/tree-view/toolbar/context menu
                    // the path contains a "/" seperated url encoded list of command data: escape it and unchunk it remotely
                    // where <object-id> is a column name or a link caption
                    string commandData = "";
                    if (e.Url.Segments.Length > 1)
                    {
                        // Only "%20" is turned back into spaces; other escapes stay encoded. With
                        // segments "Open/" and "Item%201", the caption becomes "Open" and the data
                        // "Item 1".
                        commandData = e.Url.Segments[1].Replace("%20", " ");
                        linkCaption = linkCaption.Remove(linkCaption.Length - 1);
                    }

                    // Raise click event
                    if (Execute != null)
                        Execute(commandData, linkCaption);
                }
            }
            // Cleared after every navigation, allowed or not, so a later link click is cancelled
            // again.
            _LoadingDocument = false;
        }

        // Handles event raised when the browser navigation completes.
        void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted can fire more than once for pages with frames, so subscribers may
            // be called several times per load.
            if (LoadingCompleted != null)
            LoadingCompleted();            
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
            this.Browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // Browser
            // 
            this.Browser.AllowWebBrowserDrop = false;
            this.Browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Browser.IsWebBrowserContextMenuEnabled = false;
            this.Browser.Location = new System.Drawing.Point(0, 0);
            this.Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.Browser.Name = "Browser";
            this.Browser.ScrollBarsEnabled = false;
            this.Browser.Size = new System.Drawing.Size(438, 200);
            this.Browser.TabIndex = 0;
            this.Browser.TabStop = false;
            this.Browser.WebBrowserShortcutsEnabled = false;
            this.Browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.Browser_Navigating);
            this.Browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
            // 
            // DataSetPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Browser);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "DataSetPanelContainer";
            this.Size = new System.Drawing.Size(438, 200);
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.WebBrowser Browser;

        private System.ComponentModel.IContainer components;

        #endregion
    }
}
