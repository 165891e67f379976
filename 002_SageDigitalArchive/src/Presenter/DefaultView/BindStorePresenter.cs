/*
 * Opens Windows Forms views over stores and containers and carries out the actions those forms
 * raise. Each public View overload builds a form and subscribes this presenter's private handlers
 * to its events. It then shows the form owned by the host window when that window has a handle.
 * From there, opening a container or a correlation-filtered container creates another form wired
 * the same way. Import, export, update and remove requests go to the container's Items or to the
 * item itself. A single translator supplies text to every form and confirmation prompt.
 */
using System.Collections.Generic;
using Sage.DigitalArchive.Model;
using Sage.DigitalArchive.Presenter;
using System.Windows.Forms;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
	public class BindStorePresenter : IDocStorePresenter
	{
		private IWin32Window _hostWindow;
		private IDocStoreTranslator _translator = new DefaultDocStoreTranslator();

		public BindStorePresenter(IWin32Window hostWindow)
		{
			_hostWindow = hostWindow;
		}

		public BindStorePresenter(IWin32Window hostWindow, IDocStoreTranslator translator)
			: this(hostWindow)
		{
			// A null translator keeps the default, so Translator never returns null after either
			// constructor.
			if (translator != null)
				_translator = translator;
		}

		#region IDocStorePresenter Membros

		IDocStoreTranslator IDocStorePresenter.Translator
		{
			get { return _translator; }
		}

		void IDocStorePresenter.View(DocStore store)
		{
			// The store form only raises container-level events; item actions come from container
			// forms opened through StoreView_ViewContainer.
			BindStoreView frm = new BindStoreView(store, _translator);

			frm.ViewContainer += new ViewContainerEventHandler(StoreView_ViewContainer);
			frm.ImportItem += new ImportItemEventHandler(StoreView_ImportingItem);
			frm.RemoveContainer += new RemoveContainerEventHandler(StoreView_RemovingContainer);

			// A zero handle leaves the form unowned; otherwise the host window owns it, so the
			// form stays above the host and closes with it.
			if (_hostWindow.Handle.ToInt32() == 0)
				frm.Show();
			else
				frm.Show(_hostWindow);
		}

		void IDocStorePresenter.View(DocStoreContainer container)
		{
			BindStoreContainerView frm = new BindStoreContainerView(container, _translator);

			frm.ViewItem += new ViewItemEventHandler(ContainerView_ViewItem);
			frm.FilterItem += new FilterItemEventHandler(ContainerView_FilterCorrelationID);
			frm.ImportItem += new ImportItemEventHandler(ContainerView_ImportItem);
			frm.ExportItem += new ExportItemEventHandler(ContainerView_ExportItem);
			frm.RemoveItem += new RemoveItemEventHandler(ContainerView_RemoveItem);
			frm.UpdateItem += new UpdateItemEventHandler(ContainerView_UpdateItem);

			if (_hostWindow.Handle.ToInt32() == 0)
				frm.Show();
			else
				frm.Show(_hostWindow);
		}

		void IDocStorePresenter.View(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription)
		{
			// This form gets no FilterItem handler, so filter requests from an already narrowed
			// view reach nothing in this presenter.
			BindStoreContainerView frm = new BindStoreContainerView(container, itemCorrelationID, itemCorrelationDescription, _translator);

			frm.ViewItem += new ViewItemEventHandler(ContainerView_ViewItem);
			frm.ImportItem += new ImportItemEventHandler(ContainerView_ImportItem);
			frm.ExportItem += new ExportItemEventHandler(ContainerView_ExportItem);
			frm.RemoveItem += new RemoveItemEventHandler(ContainerView_RemoveItem);
			frm.UpdateItem += new UpdateItemEventHandler(ContainerView_UpdateItem);
			
			if (_hostWindow.Handle.ToInt32() == 0)
				frm.Show();
			else
				frm.Show(_hostWindow);
		}

		void IDocStorePresenter.View(DocStoreItem item)
		{
			MessageBox.Show(item.LinkText);
		}

		#endregion

		private void StoreView_ViewContainer(object sender, ViewContainerEventArgs e)
		{
			BindStoreContainerView frm = new BindStoreContainerView(e.Container, _translator);

			frm.ViewItem				+= new ViewItemEventHandler(ContainerView_ViewItem);
			frm.FilterItem				+= new FilterItemEventHandler(ContainerView_FilterCorrelationID);
			frm.ImportItem				+= new ImportItemEventHandler(ContainerView_ImportItem);
			frm.ExportItem				+= new ExportItemEventHandler(ContainerView_ExportItem);
			frm.RemoveItem				+= new RemoveItemEventHandler(ContainerView_RemoveItem);
			frm.UpdateItem				+= new UpdateItemEventHandler(ContainerView_UpdateItem);

			// The cast holds because this handler is only subscribed to BindStoreView events in
			// View(DocStore).
			frm.Show((BindStoreView)sender);
		}

		/// <summary>
		/// Imports from the store form always add a new item; unlike ContainerView_ImportItem,
		/// UpdatingItem is not checked here.
		/// </summary>
		private void StoreView_ImportingItem(object sender, ImportItemEventArgs e)
		{		
			e.Container.Items.Import(e.File, e.ItemCorrelationID, e.ItemCorrelationDescription);
		}

		private void StoreView_RemovingContainer(object sender, RemoveContainerEventArgs e)
		{
			if (e.Container == null)
				return;
			
			string message = string.Empty;
			string caption = string.Empty;
			
			// Translate fills message and caption for the key. The message then serves as a format
			// string with LinkText as {0}: a translation "Remove {0}?" with LinkText "Client 12"
			// becomes "Remove Client 12?".
			_translator.Translate("{REMOVER ENTIDADE?}", ref message, ref caption);
			message = string.Format(message, e.Container.LinkText);
			
			// Button2 makes No the default, so pressing Enter cancels; only an explicit Yes
			// removes.
			if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2)
				== DialogResult.Yes)
			{
				e.Container.Remove();
			}
		}

		private void ContainerView_FilterCorrelationID(object sender, FilterItemEventArgs e)
		{
			// The new narrowed form is owned by the container form that asked. The cast relies on
			// this handler being subscribed only to BindStoreContainerView events.
			BindStoreContainerView frm = new BindStoreContainerView(e.Container, e.ItemCorrelationID, e.ItemCorrelationDescription, _translator);

			frm.ViewItem				+= new ViewItemEventHandler(ContainerView_ViewItem);
			frm.ImportItem				+= new ImportItemEventHandler(ContainerView_ImportItem);
			frm.ExportItem				+= new ExportItemEventHandler(ContainerView_ExportItem);
			frm.RemoveItem				+= new RemoveItemEventHandler(ContainerView_RemoveItem);
			frm.UpdateItem				+= new UpdateItemEventHandler(ContainerView_UpdateItem);

			frm.Show((BindStoreContainerView)sender);
		}

		private void ContainerView_ViewItem(object sender, ViewItemEventArgs e)
		{
			e.Item.View(_translator);
		}

		private void ContainerView_ImportItem(object sender, ImportItemEventArgs e)
		{
			// A non-null UpdatingItem turns the import into a content update of that item from the
			// file. No item is added, and the correlation values are ignored.
			if (e.UpdatingItem != null)
			{
				e.UpdatingItem.Update(e.File);
				return;
			}
			
			// Adds to the container's full Items; DocStoreItems.Import adds nothing and returns
			// null when the item's own import fails.
			e.Container.Items.Import(e.File, e.ItemCorrelationID, e.ItemCorrelationDescription);
		}

		private void ContainerView_ExportItem(object sender, ExportItemEventArgs e)
		{
			e.Item.Export(e.File, e.UpdateFile, e.OpenEdit);
		}

		private void ContainerView_RemoveItem(object sender, RemoveItemEventArgs e)
		{
			string message = string.Empty;
			string caption = string.Empty;

			_translator.Translate("{REMOVER ITEM?}", ref message, ref caption);
			message = string.Format(message, e.Item.DocName);

			if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2)
				== DialogResult.Yes)
			{
				e.Item.Remove();
			}
		}

		private void ContainerView_UpdateItem(object sender, UpdateItemEventArgs e)
		{
			e.Item.Update();
		}
	}
}
