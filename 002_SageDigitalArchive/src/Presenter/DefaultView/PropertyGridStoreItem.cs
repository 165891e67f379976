/*
 * Presents one archived document to a property grid with Portuguese captions, grouping the archive
 * facts and the document facts under two categories. Each property reads from the wrapped item
 * held by the base class; DocNotes and Category also write to it.
 */
using System;
using Sage.DigitalArchive.Model;
using System.ComponentModel;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    /// <summary>
    /// Every getter reads through the base class's Item each time, so the grid shows the wrapped
    /// item's current values. Only DocNotes and Category have setters, so those are the only two
    /// the grid lets the user edit, and an edit goes straight into that item.
    /// </summary>
    class PropertyGridStoreItem : PropertyGridStoreItemBase
    {
        /// <summary>
        /// The item is handed to the base class, which keeps it as Item. Nothing here checks it for
        /// null, so with a null item each getter throws when the grid reads it.
        /// </summary>
        public PropertyGridStoreItem(DocStoreItem item)
            : base(item)
        {
        }

        /// <summary>
        /// The grid groups properties by their Category attribute. LinkText, StoreDate and DocNotes
        /// appear under "Arquivo", and the other seven appear under "Documento".
        /// </summary>
        [DisplayName("Entidade"), Category("Arquivo"), Description("Identificador da Entidade")]
        public String LinkText
        {
            get { return Item.LinkText; }
        }

        [Category("Arquivo"), Description("Data do Arquivo"), DisplayName("Data do Arquivo")]
        public DateTime StoreDate
        {
            get { return Item.StoreDate; }
        }

        [DisplayName("Notas"), Category("Arquivo"), Description("Notas do Documento")]
        public String DocNotes
        {
            get { return Item.DocNotes; }

            // The edited text is assigned to the item as it is, with no check on the value.
            set { Item.DocNotes = value; }
        }

        [DisplayName("Categoria"), Category("Documento"), Description("Categoria do Documento")]
        public String Category
        {
            get { return Item.Category; }

            // Like DocNotes, the edit is written into the wrapped item as soon as the grid sets
            // it.
            set { Item.Category = value; }
        }

        [DisplayName("Nome"), Category("Documento"), Description("Nome original do documento")]
        public String DocName
        {
            get { return Item.DocName; }
        }

        [Category("Documento"), Description("Tamanho original do documento"), DisplayName("Tamanho (Kb)")]
        public int DocSize
        {
            // The value comes from DocSizeKb, so the grid shows kilobytes, as the "Tamanho (Kb)"
            // caption says, not bytes.
            get { return Item.DocSizeKb; }
        }

        [DisplayName("Data do documento"), Description("Data do documento"), Category("Documento")]
        public DateTime DocDate
        {
            get { return Item.DocDate; }
        }

        [DisplayName("Data da última exportação"), Description("Data da última exportação realizada"), Category("Documento")]
        public DateTime LastDocExportDate
        {
            get { return Item.LastDocExportDate; }
        }

        [Description("Ficheiro destino da última exportação realizada"), Category("Documento"), DisplayName("Ficheiro da última exportação")]
        public String LastDocExportFile
        {
            get { return Item.LastDocExportFile; }
        }

        [DisplayName("Data da última visualização"), Description("Data da última visualização de conteúdo (através do Arquivo Digital)"), Category("Documento")]
        public DateTime LastDocViewDate
        {
            get { return Item.LastDocViewDate; }
        }
    }
}
