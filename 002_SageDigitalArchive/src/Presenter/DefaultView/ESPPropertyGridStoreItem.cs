/*
 * Presents one archived document to a property grid with Spanish captions, grouping the archive
 * facts and the document facts under two categories. Each property reads from the wrapped item
 * held by the base class, and the two editable ones also write to it.
 */
using System;
using Sage.DigitalArchive.Model;
using System.ComponentModel;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    class ESPPropertyGridStoreItem : PropertyGridStoreItemBase
    {
        public ESPPropertyGridStoreItem(DocStoreItem item)
            : base(item)
        {
        }

        /// <summary>
        /// Properties with only a getter show as read-only in a PropertyGrid, so only DocNotes and
        /// Category can be edited there.
        /// </summary>
        [DisplayName("Entidad"), Category("Archivo"), Description("Identificador de la Entidad")]
        public String LinkText
        {
            get { return Item.LinkText; }
        }

        [Category("Archivo"), Description("Fecha del Archivo"), DisplayName("Fecha del Archivo")]
        public DateTime StoreDate
        {
            get { return Item.StoreDate; }
        }

        /// <summary>
        /// Edits made in the grid go straight to Item.DocNotes, so the wrapper keeps no copy of its
        /// own.
        /// </summary>
        [DisplayName("Notas"), Category("Archivo"), Description("Notas del Documento")]
        public String DocNotes
        {
            get { return Item.DocNotes; }

            set { Item.DocNotes = value; }
        }

        /// <summary>
        /// Category, like the notes, writes through to the item.
        /// </summary>
        [DisplayName("Categoría"), Category("Documento"), Description("Categoría del Documento")]
        public String Category
        {
            get { return Item.Category; }

            set { Item.Category = value; }
        }

        [DisplayName("Nombre"), Category("Documento"), Description("Nombre original del documento")]
        public String DocName
        {
            get { return Item.DocName; }
        }

        /// <summary>
        /// Shows Item.DocSizeKb, so the value is already in kilobytes, as the caption says.
        /// </summary>
        [Category("Documento"), Description("Tamaño original del documento"), DisplayName("Tamaño (Kb)")]
        public int DocSize
        {
            get { return Item.DocSizeKb; }
        }

        [DisplayName("Fecha del documento"), Description("Fecha del documento"), Category("Documento")]
        public DateTime DocDate
        {
            get { return Item.DocDate; }
        }

        [DisplayName("Fecha última exportación"), Description("Fecha de la última exportación realizada"), Category("Documento")]
        public DateTime LastDocExportDate
        {
            get { return Item.LastDocExportDate; }
        }

        [Description("Fichero destino de la última exportación realizada"), Category("Documento"), DisplayName("Fichero de la última exportación")]
        public String LastDocExportFile
        {
            get { return Item.LastDocExportFile; }
        }

        [DisplayName("Fecha de la última visualización"), Description("Fecha de la última visualización de contenido (a través Archivo Digital)"), Category("Documento")]
        public DateTime LastDocViewDate
        {
            get { return Item.LastDocViewDate; }
        }
    }
}
