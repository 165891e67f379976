/*
 * Builds a condensed, XML-serializable change report for one document. The constructor fetches the
 * item's logs and blanks every field that repeats the last different value seen in an earlier
 * entry, so each entry shows only what changed. The blanked entries are modified in place and are
 * the same list that is serialized as ItemLog elements under a ReportItem root.
 */
using System.Xml.Serialization;

namespace Sage.DigitalArchive.Model
{
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot("ReportItem")]
    public partial class DocStoreItemLogReport
    {
        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; Item stays null, which ItemID
        /// requires to be set.
        /// </summary>
        public DocStoreItemLogReport()
        {
        }

        public DocStoreItemLogReport(DocStoreItem item) : this()
        {
            this.Item = item;
            this.ItemLogs = this.removeRedundantInfo(item.GetLogs());
        }

        private DocStoreItemLogs removeRedundantInfo(DocStoreItemLogs logs)
        {
            // Running baseline of the latest value seen for each field; it is seeded from the
            // first entry, which is left complete.
            DocStoreItemLog lastValues = new DocStoreItemLog(Item.GUID, Item.CorrelationID, Item.CorrelationDescription);

            // For example, categories A, A, B, B become A, empty, B, empty; an unchanged value is
            // blanked to empty, MinValue or 0, which the Short date wrappers write as empty text.
            for(int i=0; i < logs.Count; i++)
            {               
                if(i == 0)
                {
                    lastValues.Copy(logs[i]);
                }
                else
                {
                    //--Category
                    if (logs[i].Category.Equals(lastValues.Category))
                    {
                        logs[i].Category = string.Empty;
                    }
                    else
                    {
                        lastValues.Category = logs[i].Category;
                    }

                    //--LastDocExportDate, LastDocExportFile
                    if (logs[i].LastDocExportDate.Equals(lastValues.LastDocExportDate))
                    {
                        logs[i].LastDocExportDate = System.DateTime.MinValue;
                        logs[i].LastDocExportFile = string.Empty;
                    }
                    else
                    {
                        lastValues.LastDocExportDate = logs[i].LastDocExportDate;
                        lastValues.LastDocExportFile = logs[i].LastDocExportFile;
                    }

                    //--LastDocViewDate
                    if (logs[i].LastDocViewDate.Equals(lastValues.LastDocViewDate))
                    {
                        logs[i].LastDocViewDate = System.DateTime.MinValue;
                    }
                    else
                    {
                        lastValues.LastDocViewDate = logs[i].LastDocViewDate;
                    }                   

                    //--DocDate
                    if (logs[i].DocDate.Equals(lastValues.DocDate))
                    {
                        logs[i].DocDate = System.DateTime.MinValue;
                    }
                    else
                    {
                        lastValues.DocDate = logs[i].DocDate;
                    }

                    //--DocNotes
                    if (logs[i].DocNotes.Equals(lastValues.DocNotes))
                    {
                        logs[i].DocNotes = string.Empty;
                    }
                    else
                    {
                        lastValues.DocNotes = logs[i].DocNotes;
                    }

                    //--DocSize
                    if (logs[i].DocSize.Equals(lastValues.DocSize))
                    {
                        logs[i].DocSize = 0;
                    }
                    else
                    {
                        lastValues.DocSize = logs[i].DocSize;
                    }

                    //--DocSource
                    if (logs[i].DocSource.Equals(lastValues.DocSource))
                    {
                        logs[i].DocSource = string.Empty;
                    }
                    else
                    {
                        lastValues.DocSource = logs[i].DocSource;
                    }                    
                }                
            }

            return logs;
        }
        
        [XmlIgnore]
        public DocStoreItem Item { get; set; }
        
        /// <summary>
        /// Serialized from Item.LinkText; the setter ignores deserialized values.
        /// </summary>
        public string ItemID
        {
            get{return this.Item.LinkText;}
            set{}
        }

        [XmlArrayItem("ItemLog")]
        public DocStoreItemLogs ItemLogs { get; set; }        
    }
}
