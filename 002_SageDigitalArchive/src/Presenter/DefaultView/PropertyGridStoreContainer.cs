/*
 * Exposes an entity's link text and its count of stored documents to a property grid, with
 * Portuguese category, caption and description attributes; both values are read-only and come
 * straight from the wrapped container.
 */
using System;
using Sage.DigitalArchive.Model;
using System.ComponentModel;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    class PropertyGridStoreContainer : PropertyGridStoreContainerBase
    {
        public PropertyGridStoreContainer(DocStoreContainer container)
            : base(container)
        {
        }

        [Category("Entidade"), Description("Entidade no Arquivo Digital"), DisplayName("Entidade")]
        public virtual String LinkText
        {
            get { return Container.LinkText; }
        }

        [Category("Entidade"), Description("Total de documentos armazenados"), DisplayName("Nº Documentos")]
        public virtual int TotalItems
        {
            get { return Container.TotalItems; }
        }
    }
}
