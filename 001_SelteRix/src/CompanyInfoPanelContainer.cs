/*
 * Shows caller-supplied HTML in a WebBrowser with menus and shortcuts off, and turns clicks on
 * sage links into Execute(caption, command) calls. LoadDocument sets _LoadingDocument so that the
 * one navigation it triggers is let through. The Navigating handler clears the flag, cancels every
 * later navigation, and parses sage URLs into a command name and a caption. LoadingCompleted is
 * raised after each finished document.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace SelteRix
{
    public class CompanyInfoPanelContainer : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.WebBrowser Browser;
        System.ComponentModel.Container components = null;
        /// <summary>
        /// True only between LoadDocument and the next Navigating event, marking that navigation as
        /// the panel's own load rather than a user click.
        /// </summary>
        private bool _LoadingDocument = false;

        public event OnLoadingCompleted LoadingCompleted;
        public event OnExecute Execute;
        public delegate void OnLoadingCompleted();
        public delegate void OnExecute(string linkCaption, string commandData);

        /// <summary>
        /// The HTML LoadDocument last handed to the browser (a browser without an engine keeps none).
        /// </summary>
        public string LoadedDocument { get; private set; }

        public CompanyInfoPanelContainer()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
        }

        public void LoadDocument(string html)
        {
            _LoadingDocument = true;
            LoadedDocument = html;
            // html must not be null, because Trim is called on it. Whitespace-only content loads
            // about:blank, so the previous page is cleared.
            if (html.Trim() != "")
            {
                Browser.DocumentText = html;
            }
            else
            {
                Browser.Navigate("about:blank");
            }
        }

        private void Browser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            if (!_LoadingDocument)
            {
                // Every navigation not started by LoadDocument is cancelled, so ordinary links in
                // the shown HTML never leave the page.
                e.Cancel = true;
                // Lets see if its a sage url
                if (e.Url.Scheme == "sage")
                {
                    // The first path segment is the command name. When a second segment exists, it
                    // becomes the caption with %20 turned into spaces, and the last character of
                    // the first segment is stripped.
                    string commandName = e.Url.Segments[0];
                    string caption = "";
                    if (e.Url.Segments.Length > 1)
                    {
                        caption = e.Url.Segments[1].Replace("%20", " ");
                        commandName = commandName.Remove(commandName.Length - 1);      // Make sure that we remove the : from the command name
                    }
                    // Argument order is caption, then command name. With a single segment the
                    // caption is empty and the command name keeps its last character.
                    if (Execute != null) Execute(caption, commandName);
                }
            }
            // Cleared on every navigation, so only the first navigation after LoadDocument is
            // allowed.
            _LoadingDocument = false;
        }

        private void Browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.Browser.Size = new System.Drawing.Size(207, 163);
            this.Browser.TabIndex = 1;
            this.Browser.TabStop = false;
            this.Browser.WebBrowserShortcutsEnabled = false;
            this.Browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
            this.Browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.Browser_Navigating);
            // 
            // CompanyInfoPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Controls.Add(this.Browser);
            this.Name = "CompanyInfoPanelContainer";
            this.Size = new System.Drawing.Size(207, 163);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
