/*
 * Holds what stores, containers and items share: a GUID, the outside record's ID and description,
 * and new and dirty flags. The parameterless constructor makes a new object with a fresh GUID, and
 * the other rebuilds one already persisted. Update clears both flags and is overridden to push
 * changes out.
 */
using System;
using System.Xml.Serialization;

namespace Sage.DigitalArchive.Model
{
    public abstract class DocBase
    {
        #region static methods
        /// <summary>
        /// correlationDescription must not be null. Example: ("42", "Acme") gives "Acme, 42", and
        /// ("42", "") gives "42".
        /// </summary>
        public static string GetLinkText(string correlationID, string correlationDescription)
        {
            if (correlationDescription.Length == 0)
                return correlationID;

            return correlationDescription + ", " + correlationID;
        }
        #endregion

        #region constructors
        public DocBase()
        {
            Initialize();
            this.GUID = Guid.NewGuid();
        }

        public DocBase(Guid guid, string correlationID, string correlationDescription)
        {
            Initialize();

            // This is set after Initialize, which marks every object new, so loaded objects end up
            // as not new.
            this.IsNew = false;

            this.GUID = guid;
            this.CorrelationID = correlationID;
            this.CorrelationDescription = correlationDescription;
        }
        #endregion

        #region properties
        public Guid GUID { get; set; }

        public string CorrelationID { get; set; }

        public string CorrelationDescription { get; set; }

        /// <summary>
        /// XmlSerializer skips this, so the in-memory state flags are not written out.
        /// </summary>
        [XmlIgnore]
        public bool IsNew { get; set; }
        
        [XmlIgnore]
        public bool IsDirty { get; set; }

        [XmlIgnore]
        public DocStoreProperties Properties { get; internal set; }

        public virtual string LinkText
        {
            get { return GetLinkText(CorrelationID, CorrelationDescription); }
        }
        #endregion

        #region virtual methods
        public virtual void Update()
        {
            IsNew = false;
            IsDirty = false;
        }
        #endregion

        #region private methods
        private void Initialize()
        {
            IsNew = true;

            // These are empty rather than null so GetLinkText can read Length on default objects.
            CorrelationID = "";
            CorrelationDescription = "";

            Properties = new DocStoreProperties();
        }
        #endregion
    }
}
