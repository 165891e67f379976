/*
 * Watches the folders that hold items' editable copies and raises DocSourceChanged when a copy
 * becomes newer than the item's recorded DocDate. Add records the item's GUID and reuses or
 * creates one FileSystemWatcher per directory, so items in the same folder share a watcher. On a
 * change event the item is found by its path or, failing that, by scanning the recorded GUIDs.
 * HasChanges stays true until Clear disposes every watcher and forgets the items.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sage.DigitalArchive.Model
{
    internal class DocSourceWatcher
    {
        /// <summary>
        /// Holds one watcher per distinct directory, matched case-insensitively in addWatcher.
        /// </summary>
        private List<FileSystemWatcher> _watchers;
        /// <summary>
        /// Holds GUIDs in the order they were added; adding the same item twice stores it twice.
        /// </summary>
        private List<Guid> _itemGUID;
        /// <summary>
        /// Set on the first detected change; only Clear resets it.
        /// </summary>
        private bool _hasChanges;
        private DocStoreContainer _container;

        public DocSourceWatcher(DocStoreContainer container)
        {
            _watchers = new List<FileSystemWatcher>();
            _itemGUID = new List<Guid>();
            _hasChanges = false;
            _container = container;
        }

        public bool HasChanges
        {
            get { return _hasChanges; }
        }

        public void Clear()
        {
            _hasChanges = false;

            foreach (FileSystemWatcher watcher in _watchers)
            {
                watcher.Dispose();
            }

            _watchers.Clear();
            _itemGUID.Clear();
        }

        public void Add(DocStoreItem item)
        {
            addWatcher(item);
        }

        private FileSystemWatcher addWatcher(DocStoreItem item)
        {
            _itemGUID.Add(item.GUID);

            // Looks for an existing watcher on the directory of the item's current edit source
            // (export copy, original source or bare name, in that order; a bare name is in the
            // current directory).
            FileSystemWatcher watcher = _watchers.Find(
                delegate(FileSystemWatcher w)
                {
                    return w.Path.Equals(Path.GetDirectoryName(Path.GetFullPath(item.DocEditSource)), StringComparison.InvariantCultureIgnoreCase);
                });

            if (watcher == null)
            {
                // A new watcher has no filter, so it reports changes to any file directly in that
                // folder but not in its subfolders.
                watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(item.DocEditSource)));
                watcher.EnableRaisingEvents = true;
                watcher.Changed += new FileSystemEventHandler(watcher_Changed);
                _watchers.Add(watcher);
            }

            return watcher;
        }

        /// <summary>
        /// Runs on a thread-pool thread because no SynchronizingObject is set, so DocSourceChanged
        /// handlers run off the UI thread. Raising is switched off on the firing watcher while the
        /// change is handled and switched back on afterwards.
        /// </summary>
        void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            ((FileSystemWatcher)sender).EnableRaisingEvents = false;

            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                DocStoreItem item = _container.Items.FindBySource(e.FullPath);
                if (item == null)
                {
                    // A changed path that matches no item's source falls back to the first watched
                    // item whose edit source is newer than its DocDate.
                    item = findByLastModified();
                }

                if (item != null && item.DocEditSourceWasModified())
                {
                    _hasChanges = true;
                    DocSourceChanged(this, new ItemEventArgs(item));
                }
            }

            ((FileSystemWatcher)sender).EnableRaisingEvents = true;
        }

        /// <summary>
        /// Returns the first item, in the order added, whose edit source was modified after its
        /// DocDate, or null when none was.
        /// </summary>
        private DocStoreItem findByLastModified()
        {
            DocStoreItem item = null;

            foreach (Guid itemGUID in _itemGUID)
            {
                if (_container.Items.FindByGUID(itemGUID).DocEditSourceWasModified())
                {
                    item = _container.Items.FindByGUID(itemGUID);
                    break;
                }
            }

            return item;
        }

        public delegate void DocSourceChangedEventHandler(object sender, ItemEventArgs e);
        public event DocSourceChangedEventHandler DocSourceChanged;
    }
}
