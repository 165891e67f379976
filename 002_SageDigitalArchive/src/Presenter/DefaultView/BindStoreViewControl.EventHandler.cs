/*
 * Defines the event signature and argument type that tell listeners which entity was chosen for
 * viewing. The arguments carry only the entity given at construction and expose it read-only.
 */
namespace Sage.DigitalArchive.Presenter.DefaultView
{
    using System;

    /// <summary>
    /// Event handler method.
    /// </summary>
    /// <param name="sender">Object that raised the event</param>
    /// <param name="e">Event's arguments</param>
    internal delegate void ViewContainerEventHandler(object sender, ViewContainerEventArgs e);

    /// <summary>
    /// Event's arguments
    /// </summary>
    internal class ViewContainerEventArgs : EventArgs
    {
        public ViewContainerEventArgs(Model.DocStoreContainer container)
        {
            _container = container;
        }

        public Model.DocStoreContainer Container { get { return _container; } }
        private Model.DocStoreContainer _container;
    }
}
