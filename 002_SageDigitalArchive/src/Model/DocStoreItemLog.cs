/*
 * Records one change-log entry for a stored document: the action taken, the user who took it, when
 * it happened, and a snapshot of the document properties inherited from DocStoreItemBase. LogDate
 * serializes through ShortLogDate, which writes an empty string for MinValue and ignores values on
 * read.
 */
using System;
using System.Xml.Serialization;

namespace Sage.DigitalArchive.Model
{
    [Serializable]
    public class DocStoreItemLog : DocStoreItemBase
    {

        public DocStoreItemLog() { initialize(); }

        /// <summary>
        /// Map correlationID to File/Attachment ID
        /// and correlationDescription to File/Attachment Description
        /// </summary>
        /// <param name="correlationID">File/Attachment ID</param>
        /// <param name="correlationDescription">File/Attachment Description</param>
        public DocStoreItemLog(Guid guid, string correlationID, string correlationDescription):base(guid, correlationID, correlationDescription)
        {
            initialize();
        }

        public DocStoreLogTasks Task { get; set; }

        public string UserID { get; set; }

        [XmlIgnore]
        public DateTime LogDate { get; set; }

        [XmlElement(ElementName="LogDate")]
        public string ShortLogDate
        {
            get
            {
                DateTime noDateTime = DateTime.MinValue;
                if(this.LogDate.Equals(noDateTime))
                    return string.Empty;

                return this.LogDate.ToString();
            }
            set{}
        }


        /// <summary>
        /// Copies the document snapshot and LogDate but not Task, UserID or StoreDate;
        /// DocStoreItemLogReport uses it to seed its baseline from the first entry.
        /// </summary>
        internal void Copy(DocStoreItemLog log)
        {
            LogDate = log.LogDate;
            base.Properties = log.Properties;
            Category = log.Category;
            DocDate = log.DocDate;
            DocNotes = log.DocNotes;
            DocSize = log.DocSize;
            DocSource = log.DocSource;
            DocTags = log.DocTags;
            LastDocExportDate = log.LastDocExportDate;
            LastDocExportFile = log.LastDocExportFile;
            LastDocViewDate = log.LastDocViewDate;
        }

        /// <summary>
        /// MinValue means "no date" and serializes as an empty LogDate element.
        /// </summary>
        private void initialize()
        {
            LogDate = DateTime.MinValue;
        }
    }
}
