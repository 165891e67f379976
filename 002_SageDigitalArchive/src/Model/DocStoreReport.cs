/*
 * Builds a history report of document operations for one entity, taken either from a single
 * document or from the entity's logs filtered by document correlation and operation type. Every
 * constructor first runs the parameterless one, which stamps the date and creates the item list.
 * It then records the entity's link text and adds the report items. ToXml serialises the result,
 * and ToHtml passes that XML through a Portuguese or Spanish XSLT held in resources.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Sage.DigitalArchive.Presenter;

namespace Sage.DigitalArchive.Model
{
    /// <summary>
    /// Gera relatórios de operações ao Arquivo Digital.
    /// </summary>
    [XmlRoot("Report")]
    public class DocStoreReport
    {
        /// <summary>
        /// Backs ContainerLink. It starts empty, so a report built with the parameterless
        /// constructor still serialises an empty ContainerID element.
        /// </summary>
        string _containerLink = String.Empty;
        string _localID = String.Empty;

        #region Constructors

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. The other constructors chain
        /// to it, so Date and ReportItems are always set before any items are added.
        /// </summary>
        public DocStoreReport()
        {
            Date = DateTime.Now;

            ReportItems = new DocStoreItemLogReports();
        }

        public DocStoreReport(DocStoreItem item)
            : this()
        {
            _containerLink = item.Container.LinkText;

            ReportItems.Add(new DocStoreItemLogReport(item));
        }

        public DocStoreReport(DocStoreContainer container)
            : this()
        {
            _containerLink = container.LinkText;

            DocStoreItems items = new DocStoreItems(container, false);

            // The remaining constructors differ only in which items are preloaded and which log
            // query is passed; itemsToReport then merges the two.
            itemsToReport(container, items, container.GetLogs());
        }

        public DocStoreReport(DocStoreContainer container, bool getCreated, bool getUpdated, bool getDeleted)
            : this()
        {
            _containerLink = container.LinkText;

            DocStoreItems items = new DocStoreItems(container, false);

            itemsToReport(container, items, container.GetLogs(getCreated, getUpdated, getDeleted));
        }

        public DocStoreReport(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription)
            : this()
        {
            _containerLink = container.LinkText;

            DocStoreItems items = new DocStoreItems(container, itemCorrelationID, itemCorrelationDescription, false);

            itemsToReport(container, items, container.GetLogs(itemCorrelationID));
        }

        public DocStoreReport(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription, bool getCreated, bool getUpdated, bool getDeleted)
            : this()
        {
            _containerLink = container.LinkText;

            DocStoreItems items = new DocStoreItems(container, itemCorrelationID, itemCorrelationDescription, false);

            itemsToReport(container, items, container.GetLogs(itemCorrelationID, getCreated, getUpdated, getDeleted));
        } 
        #endregion

        #region Public Properties

        [XmlIgnore]
        public DateTime Date { get; set; }

        /// <summary>
        /// XmlSerializer writes only public properties that have both accessors. The empty setter
        /// lets Date be written out as text, and any value read back is ignored.
        /// </summary>
        [XmlElement("Date")]
        public String ShortDate
        {
            get { return Date.ToString(); }

            set { }
        }

        [XmlElement("ContainerID")]
        public string ContainerLink
        {
            get { return _containerLink; }

            set { }
        }

        [XmlArrayItem("ReportItem")]
        public DocStoreItemLogReports ReportItems { get; set; }
        #endregion

        /// <summary>
        /// The writer is disposed before the stream is read, so all output is flushed. The bytes
        /// are then decoded as UTF-8 to match the writer's encoding, which writes no byte order
        /// mark, so the text starts at the XML declaration.
        /// </summary>
        public String ToXml()
        {
            XmlSerializer xsSerializer = new XmlSerializer(typeof(DocStoreReport));

            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings { Indent = true, IndentChars = "\t", Encoding = new UTF8Encoding(false) };

            System.IO.MemoryStream memStream = new System.IO.MemoryStream();

            using (System.Xml.XmlWriter xmlTextWriter = System.Xml.XmlWriter.Create(memStream, settings))
            {
                xsSerializer.Serialize(xmlTextWriter, this);
            }

            return System.Text.Encoding.UTF8.GetString(memStream.ToArray());
        }

        /// <summary>
        /// Parses the report XML, loads the stylesheet chosen by translator.ID(), and writes the
        /// transformed HTML into htmlStream.
        /// </summary>
        public String ToHtml(IDocStoreTranslator translator)
        {
            System.IO.MemoryStream htmlStream = new System.IO.MemoryStream();

            try
            {
                System.Xml.XPath.XPathDocument reportDoc = new System.Xml.XPath.XPathDocument(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(ToXml())));

                String xsl;

                // A null translator, or any ID other than "ESP", selects the Portuguese
                // stylesheet.
                if (translator == null) xsl = Properties.Resources.ItemLogReportPT;
                else if (translator.ID() == "ESP") xsl = Properties.Resources.ItemLogReportESP;
                else xsl = Properties.Resources.ItemLogReportPT;

                System.Xml.XPath.XPathDocument xslt = new System.Xml.XPath.XPathDocument(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xsl)));

                System.Xml.Xsl.XslCompiledTransform xslTrans = new System.Xml.Xsl.XslCompiledTransform();

                xslTrans.Load(xslt);

                xslTrans.Transform(reportDoc, null, htmlStream);
            }
            catch (Exception exception) 
            {
                // A failure while parsing or transforming is written to the console and not
                // rethrown. The method then returns whatever HTML was written before the failure,
                // which may be an empty string.
                System.Console.WriteLine(exception.Message);
            }

            return System.Text.Encoding.UTF8.GetString(htmlStream.ToArray());
        }

        public String ToHtml()
        {
            return ToHtml(null);
        }

        #region Private Methods
        /// <summary>
        /// For each log whose GUID is not yet in result, adds the container's item with that GUID,
        /// or else a new item built from the log's GUID and correlation fields. It then turns every
        /// item in result into a report line. For example, if result holds A and the logs cover A,
        /// B and a deleted C, then B comes from container.Items, C is built from its log, and three
        /// lines are added.
        /// </summary>
        private void itemsToReport(DocStoreContainer container, DocStoreItems result, DocStoreItemLogs logs)
        {
            DocStoreItem dsiTmp = null;
            foreach (DocStoreItemLog dsiLog in logs)
            {
                dsiTmp = result.FindByGUID(dsiLog.GUID);

                if (dsiTmp == null)
                {
                    dsiTmp = container.Items.FindByGUID(dsiLog.GUID);

                    if (dsiTmp != null)
                    {
                        result.Add(dsiTmp);
                    }
                    else
                    {
                        result.Add(new DocStoreItem(dsiLog.GUID, dsiLog.CorrelationID, dsiLog.CorrelationDescription));
                    }
                }
            }

            foreach (DocStoreItem dsiItem in result)
            {
                ReportItems.Add(new DocStoreItemLogReport(dsiItem));
            }
        }
        #endregion
    }
}
