/*
 * Exposes a container's name text and document count to a Windows Forms property grid with Spanish
 * labels, grouped under one category. Both properties are read-only and read the base class's
 * Container on every access.
 */
using System.ComponentModel;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    class ESPPropertyGridStoreContainer : PropertyGridStoreContainerBase
    {
        public ESPPropertyGridStoreContainer(Sage.DigitalArchive.Model.DocStoreContainer container) : base(container)
        {
            
        }

        [Description("Entidad en el Archivo Digital")]
        [Category("Entidad")]
        [DisplayName("Entidad")]
        public virtual string LinkText
        {
            get
            {
                return Container.LinkText;
            }
        }

        [Description("Total de documentos almacenados")]
        [DisplayName("Nº Documentos")]
        [Category("Entidad")]
        public virtual int TotalItems
        {
            get
            {
                // When the container is open this is the number of loaded items, otherwise the
                // count stored on the container.
                return Container.TotalItems;
            }
        }
    }
}
