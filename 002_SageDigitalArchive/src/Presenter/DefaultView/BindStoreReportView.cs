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
    using System.Windows.Forms;

    using Sage.DigitalArchive.Model;

    internal partial class BindStoreReportView : Form
    {
        private DocStoreContainer _container;
        private string _itemCorrelationID;
        private string _itemCorrelationDescription;
        private DocStoreItem _item;
        private IDocStoreTranslator _translator;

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
            filterListDropDown.LinkClicked += new LinkLabelLinkClickedEventHandler(filterListDropDown_LinkClicked);
            refreshButton.Click += new EventHandler(refreshButton_Click);
            printButton.Click += new EventHandler(printButton_Click);
            closeButton.Click += new EventHandler(closeButton_Click);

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

        void filterListDropDown_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OnRefreshReport();
        }

        void refreshButton_Click(object sender, EventArgs e)
        {
            OnRefreshReport();
        }

        void printButton_Click(object sender, EventArgs e)
        {
            reportWebBrowser.ShowPrintDialog();
        }

        void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
