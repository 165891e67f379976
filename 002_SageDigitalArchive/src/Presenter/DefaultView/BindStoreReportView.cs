/*
 * Shows the history of one document, or of a container's documents (all of them or those of one
 * item correlation), as the HTML that DocStoreReport makes through the translator's ItemLogReport
 * stylesheet, in a browser control with the translator's history captions. For a container the
 * filter chooses all, changed or removed documents' entries; Refresh rebuilds the report, Print
 * prints it and Close closes the form.
 */
namespace Sage.DigitalArchive.Presenter.DefaultView
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Sage.DigitalArchive.Model;

    internal class BindStoreReportView : Form
    {
        private DocStoreContainer _container;
        private string _itemCorrelationID;
        private string _itemCorrelationDescription;
        private DocStoreItem _item;
        private IDocStoreTranslator _translator;

        private WebBrowser reportWebBrowser = new WebBrowser();
        private Label filterLabel = new Label();
        private ListDropDown filterListDropDown = new ListDropDown();
        private ContextMenuStrip filterContextMenuStrip = new ContextMenuStrip();
        private Button refreshButton = new Button();
        private Button printButton = new Button();
        private Button closeButton = new Button();
        private Panel topPanel = new Panel();

        /// <summary>
        /// The report's HTML as last built and given to the browser.
        /// </summary>
        internal string Html { get; private set; }

        public BindStoreReportView(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription, DocStoreItem item, IDocStoreTranslator translator)
        {
            _container = container;
            _itemCorrelationID = itemCorrelationID;
            _itemCorrelationDescription = itemCorrelationDescription;
            _item = item;
            _translator = translator;

            InitializeComponent();

            Text = DefaultDocStoreTranslator.Translate(translator, "{HISTÓRICO}", "{HISTÓRICO}") + " > " + container.LinkText;
            if (item != null)
                Text += " > " + item.DocName;
            else if (itemCorrelationID != null)
                Text += " > " + DocBase.GetLinkText(itemCorrelationID, itemCorrelationDescription);

            filterLabel.Text = DefaultDocStoreTranslator.Translate(translator, "{FILTRO}", "{FILTRO}") + ":";
            foreach (string key in new string[] { "{TODOS}", "{ALTERADOS}", "{REMOVIDOS}" })
                filterContextMenuStrip.Items.Add(new ToolStripMenuItem(DefaultDocStoreTranslator.Translate(translator, key, key)) { Tag = filterContextMenuStrip.Items.Count });
            refreshButton.Text = DefaultDocStoreTranslator.Translate(translator, "{&ACTUALIZAR}", "{&ACTUALIZAR}");
            printButton.Text = DefaultDocStoreTranslator.Translate(translator, "{&IMPRIMIR}", "{&IMPRIMIR}");
            closeButton.Text = DefaultDocStoreTranslator.Translate(translator, "{&FECHAR}", "{&FECHAR}");

            // One document's history has no filter.
            filterLabel.Visible = filterListDropDown.Visible = (item == null);

            OnRefreshReport();
        }

        /// <summary>
        /// Builds the report for the filter chosen (0 all, 1 changed, 2 removed) and shows it.
        /// </summary>
        internal void OnRefreshReport()
        {
            DocStoreReport report;
            int filter = filterListDropDown.ItemID;
            bool created = (filter == 0), updated = (filter != 2), deleted = (filter != 1);

            if (_item != null)
                report = new DocStoreReport(_item);
            else if (_itemCorrelationID == null)
                report = new DocStoreReport(_container, created, updated, deleted);
            else
                report = new DocStoreReport(_container, _itemCorrelationID, _itemCorrelationDescription, created, updated, deleted);

            Html = report.ToHtml(_translator);
            reportWebBrowser.DocumentText = Html;
        }

        void InitializeComponent()
        {
            filterLabel.AutoSize = true;
            filterLabel.Location = new Point(8, 13);
            filterListDropDown.Location = new Point(70, 8);
            filterListDropDown.Size = new Size(180, 26);
            filterListDropDown.ContextStrip = filterContextMenuStrip;
            filterListDropDown.LinkClicked += delegate { OnRefreshReport(); };

            refreshButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            refreshButton.Location = new Point(436, 8);
            refreshButton.Size = new Size(80, 23);
            refreshButton.Click += delegate { OnRefreshReport(); };
            printButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            printButton.Location = new Point(522, 8);
            printButton.Size = new Size(80, 23);
            printButton.Click += delegate { reportWebBrowser.ShowPrintDialog(); };
            closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            closeButton.Location = new Point(608, 8);
            closeButton.Size = new Size(80, 23);
            closeButton.Click += delegate { Close(); };

            topPanel.Dock = DockStyle.Top;
            topPanel.Size = new Size(696, 38);
            topPanel.Controls.AddRange(new Control[] { filterLabel, filterListDropDown, refreshButton, printButton, closeButton });
            reportWebBrowser.Dock = DockStyle.Fill;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(696, 466);
            Controls.AddRange(new Control[] { reportWebBrowser, topPanel });
            CancelButton = closeButton;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
