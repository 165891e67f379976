/*
 * Provides the shared state of stored documents and of their log entries: owning store and
 * container, dates, category, source path, notes, tags and size. Dates are marked XmlIgnore and
 * serialized instead through string wrappers that keep the original element names and write an
 * empty string for DateTime.MinValue, which stands for "never". Their setters read that text back,
 * so XML deserialization restores the saved dates. GetDocType resolves the registered document type
 * from the file name.
 */
using System;
using System.Xml.Serialization;

namespace Sage.DigitalArchive.Model
{
    public class DocStoreItemBase : DocBase
    {
        public DocStoreItemBase() { initialize(); }

        public DocStoreItemBase(Guid guid, string correlationID, string correlationDescription) : base(guid, correlationID, correlationDescription)
        {
            initialize();
        }

        [XmlIgnore]
        public DocStore Store {get; set;}

        [XmlIgnore] 
        public DocStoreContainer Container { get; set; }  
      
        [XmlIgnore]
        public DateTime DocDate { get; set; }     

        [XmlIgnore]
        public DateTime StoreDate {get; set;}

        [XmlIgnore]
        public DateTime LastDocViewDate { get; set; }

        [XmlIgnore]
        public DateTime LastDocExportDate { get; set; }

        [XmlIgnore]
        public int DocSize { get; set; }

        /// <summary>
        /// DocStoreItem declares its own Category, which hides this one; code that holds a
        /// DocStoreItemBase reference reads and writes this auto-property instead.
        /// </summary>
        public string Category { get; set; }

        public string LastDocExportFile { get; set; }

        public string DocSource { get; set; }      

        public string DocName {
            // The file name part of DocSource, used to look up the document type and to name
            // exported and viewed copies.
            get { return System.IO.Path.GetFileName(DocSource); }
        }

        public string DocNotes { get; set; }

        public string DocTags { get; set; }

        /// <summary>
        /// Whole kilobytes by integer division, e.g. 1536 bytes gives 1 and 1000 bytes gives 0; the
        /// setter discards the value.
        /// </summary>
        public int DocSizeKb { 
            get 
            { 
                if(DocSize > 0)
                {
                    return (DocSize / 1024);
                }

                return 0;
            }
            set {}
        }      

        /// <summary>
        /// Formats with DateTime.ToString, so the text follows the current culture.
        /// </summary>
        [XmlElement(ElementName="StoreDate")]
        public string ShortStoreDate
        {
            get
            {
                DateTime noDateTime = DateTime.MinValue;
                if(this.StoreDate.Equals(noDateTime))
                    return string.Empty;

                return this.StoreDate.ToString();
            }
            set { this.StoreDate = (value.Length == 0) ? DateTime.MinValue : DateTime.Parse(value); }
        }

        [XmlElement(ElementName = "DocDate")]
        public string ShortDocDate
        {
            get
            {
                DateTime noDateTime = DateTime.MinValue;
                if (this.DocDate.Equals(noDateTime))
                    return string.Empty;

                return this.DocDate.ToString();
            }
            set { this.DocDate = (value.Length == 0) ? DateTime.MinValue : DateTime.Parse(value); }
        }

        [XmlElement(ElementName = "LastDocViewDate")]
        public string ShortLastDocViewDate
        {
            get
            {
                DateTime noDateTime = DateTime.MinValue;
                if (this.LastDocViewDate.Equals(noDateTime))
                    return string.Empty;

                return this.LastDocViewDate.ToString();
            }
            set { this.LastDocViewDate = (value.Length == 0) ? DateTime.MinValue : DateTime.Parse(value); }
        }

        [XmlElement(ElementName = "LastDocExportDate")]
        public string ShortLastDocExportDate
        {
            get
            {
                DateTime noDateTime = DateTime.MinValue;
                if(this.LastDocExportDate.Equals(noDateTime))
                    return string.Empty;

                return this.LastDocExportDate.ToString();
            }
            set { this.LastDocExportDate = (value.Length == 0) ? DateTime.MinValue : DateTime.Parse(value); }
        }
        
        /// <summary>
        /// Any exception from the lookup falls back to the first registered type, so callers always
        /// receive a type.
        /// </summary>
        internal DocType GetDocType()
        {          
            try
            {
                return DocStore.RegisteredDocTypes.FindByDocName(this.DocName);
            }
            catch(Exception ex)
            {
                Console.WriteLine(this.ToString() + ":" + ex.Message);
                return DocStore.RegisteredDocTypes[0];
            }
        }


        /// <summary>
        /// Sets new documents' store and document dates to now, and sets the view and export dates
        /// to MinValue so they serialize as empty.
        /// </summary>
        private void initialize()
        {
            Store = null;
            Container = null;
            Category = string.Empty;
            StoreDate = DateTime.Now;
            DocDate = DateTime.Now;
            DocNotes = string.Empty;
            DocTags = string.Empty;
            LastDocExportFile = string.Empty;
            LastDocViewDate = DateTime.MinValue;
            LastDocExportDate = DateTime.MinValue;
        }
    }
}
