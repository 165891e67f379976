/*
 * Represents one stored document and its content, thumbnail, category and export and view
 * bookkeeping. Content bytes are loaded on demand through the store and written out by Export;
 * View exports a temporary read-only copy and opens it with the shell. Export gives the copy the
 * document's date and records its path, which becomes the DocEditSource that DocSourceWatcher
 * follows. Import reads a file and sets DocDate to the file's last write time, which
 * DocEditSourceWasModified later compares against. Store and Container are reached through the
 * Items field, which must be set before these members are used.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sage.DigitalArchive.Model
{
    public class DocStoreItem : DocStoreItemBase
    {
        /// <summary>
        /// Back-reference to the owning item list; Store, Container, Open, Remove and Update go
        /// through it.
        /// </summary>
        internal DocStoreItems Items ;

        private string _category = string.Empty;
        /// <summary>
        /// An empty array means "not loaded"; IsOpen and GetContentData rely on this.
        /// </summary>
        private byte[] _contentData = new byte[0];
        /// <summary>
        /// May become null through SetThumbnailData; DocThumbnail handles both null and empty.
        /// </summary>
        private byte[] _thumbnailData = new byte[0];

        internal event CategoryChangingEventHandler CategoryChanging;

        public DocStoreItem() : base()
        {

        }

        public DocStoreItem(System.Guid guid, string correlationID, string correlationDescription) : base(guid, correlationID, correlationDescription)
        {
            
        }

        /// <summary>
        /// Hides the base Store property and always reads through Items instead.
        /// </summary>
        public DocStore Store 
        {
            get 
            {
                return this.Items.Store;
            }
        }

        public DocStoreContainer Container
        {
            get
            {
                return this.Items.Container;
            }
        }

        /// <summary>
        /// Hides the base Category. A CategoryChanging handler can cancel the change. An accepted
        /// value is also added to the container's categories, where case duplicates are ignored and
        /// a trailing "^" marks the category unique.
        /// </summary>
        public string Category 
        {
            get
            {
                return _category;
            }
            set
            {
                if(OnCategoryChanging(_category, value))
                {
                    _category = value;
                    this.Container.Categories.Add(value);
                }
            }
        }
        
        /// <summary>
        /// Prefers the stored thumbnail and falls back to the document type's icon.
        /// </summary>
        public System.Drawing.Image DocIcon 
        {
            get
            {
                System.Drawing.Image thumbnail = DocThumbnail;
                if(thumbnail == null)
                {
                    return this.GetDocType().Icon;
                }
                else
                {
                    return thumbnail;
                }
            }
        }

        /// <summary>
        /// Builds a new Image from the stored bytes on every read.
        /// </summary>
        public System.Drawing.Image DocThumbnail
        {
            get {
                if (_thumbnailData != null && _thumbnailData.Length > 0)
                {
                    return System.Drawing.Image.FromStream(new System.IO.MemoryStream(_thumbnailData));
                }
                else
                {
                    return null;
                }
            }            
        }

        /// <summary>
        /// A document whose content is genuinely empty also reports false here.
        /// </summary>
        public bool IsOpen
        {
            get { return _contentData.Length > 0; }
        }

        /// <summary>
        /// Asks the store to fill the content, presumably through SetContentData.
        /// </summary>
        public void Open()
        {
            this.Store.OnFillContents(this);
        }

        public void Close()
        {
            Array.Resize(ref _contentData, 0);
        }

        /// <summary>
        /// Re-encodes the agent's image as JPEG; when the agent returns null the previous thumbnail
        /// is kept.
        /// </summary>
        public void CreateDocThumbnail(byte[] data)
        {
            System.Drawing.Image icon = this.GetDocType().Agent.CreateThumbail(data);

            if (icon != null)
            {
                using (MemoryStream iconCache = new MemoryStream())
                {
                    icon.Save(iconCache, System.Drawing.Imaging.ImageFormat.Jpeg);
                    _thumbnailData = iconCache.ToArray();
                }
                icon.Dispose();
            }
        }

        /// <summary>
        /// Keeps the agent image's own format rather than converting to JPEG.
        /// </summary>
        public void CreateDocThumbnail(string file)
        {          
            System.Drawing.Image icon = this.GetDocType().Agent.CreateThumbail(file);

            if (icon != null)
            {
                using (MemoryStream iconCache = new MemoryStream())
                {
                    icon.Save(iconCache, icon.RawFormat);
                    _thumbnailData = iconCache.ToArray();
                }
                icon.Dispose();
            }
        }
      
        public byte[] GetThumbnailData()
        {
             return _thumbnailData;
        }

        public void SetThumbnailData(byte[] data)
        {
            // Null or empty input clears the thumbnail to null, so GetThumbnailData can then
            // return null instead of an empty array.
            if(data == null || data.Length == 0)
            {
                _thumbnailData = null;
                return;
            }

            _thumbnailData = data;
        }


        public byte[] GetContentData()
        {
            // Lazily loads content; when the stored content is empty this calls Open on every
            // request.
            if (_contentData.Length == 0)
                this.Open();
                        
            return _contentData;
        }

        /// <summary>
        /// Null becomes an empty array, and DocSize always follows the new length, so null sets the
        /// size to 0.
        /// </summary>
        public void SetContentData(byte[] data)
        {
            if (data == null)
            {
                _contentData = new byte[] { };
            }
            else
            {
                _contentData = data;
            }

            this.DocSize = _contentData.Length;
        }

        /// <summary>
        /// Removes the item from its list only when the store's OnRemovingItem returns true.
        /// </summary>
        public void Remove()
        {
            if(Store.OnRemovingItem(this))
                this.Items.Remove(this);
        }

        public override void Update()
        {
            base.Update();
            Store.OnUpdateItem(this);
        }        

        /// <summary>
        /// Replaces the content with a file and marks the item new. Only a successful import
        /// notifies the store, which here happens before base.Update, the reverse of the
        /// parameterless Update.
        /// </summary>
        public void Update(string file)
        {
            this.IsNew = true;
            if (this.Import(file))
            {
                Store.OnUpdateItem(this);
                base.Update();
            }
        }

        /// <summary>
        /// Sets DocSource, DocDate and DocSize before reading, so a failed read leaves those
        /// updated while the content is cleared to empty (size 0) and false is returned. Content
        /// and thumbnail are set only after the whole buffer has been read.
        /// </summary>
        public bool Import(string file)
        {
            try
            {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(file);

                this.DocSource = fInfo.FullName;
                // Aligns DocDate with the file's write time, so the freshly imported file is not
                // yet seen as modified.
                this.DocDate = fInfo.LastWriteTime;                                
                this.DocSize = (int)fInfo.Length;


                byte[] data = new byte[(int)fInfo.Length];

                using (System.IO.FileStream sourceFile = new System.IO.FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    sourceFile.Read(data, 0, data.Length);
                }

                this.SetContentData(data); 
                this.CreateDocThumbnail(data);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(this.ToString() + ":" + ex.Message);
                this.SetContentData(null);
                
                return false;
            }
        }

        /// <summary>
        /// Opens the file with its shell association. The view date is recorded and persisted only
        /// when the launch succeeds; any exception returns false.
        /// </summary>
        public bool View(string file)
        {
            bool ok = false;
            try
            {
                System.Diagnostics.Process.Start(file);
                this.LastDocViewDate = DateTime.Now;
                this.Update();
                ok = true;
            }
            catch 
            {
            }
            
            return ok;
        }

        public bool View()
        {
            return View((Presenter.IDocStoreTranslator)null);
        }

        internal bool View(Presenter.IDocStoreTranslator translator)
        {
            // The copy goes to the temp folder, e.g. DocName "a.pdf" gives "{READ-ONLY} - a.pdf"
            // there, and an overwritten earlier copy is replaced.
            string file = Path.GetTempPath() + "{READ-ONLY} - " + this.DocName;

            // A translator may substitute the "{READ-ONLY}" token in the path.
            if (translator != null)
                file = Presenter.DefaultDocStoreTranslator.Translate(translator, "{READ-ONLY}", file, "{READ-ONLY}"); 

            // Exports without touching the export properties, so DocEditSource never points at
            // this temporary copy; the viewer opens only when the export succeeds.
            return Export(file, true, false, false) && View(file);
        }

        /// <summary>
        /// Writes the content and records the export date and file, which makes the file the
        /// editable copy watched by DocSourceWatcher.
        /// </summary>
        public bool Export(string file)
        {                        
            return this.Export(file, true, false, true);                                
        }

        public DocStoreItemLogs GetLogs()
        {
            return Store.OnFillItemLogs(this);
        }

        internal bool Export(string file, bool updateFile, bool openWrite)
        {
            return Export(file, updateFile, openWrite, true);
        }

        /// <summary>
        /// Each step is optional: clearing the read-only flag, writing the bytes, and recording the
        /// export. Any exception returns false; when it occurs during the final Update, the file
        /// has already been written.
        /// </summary>
        internal bool Export(string file, bool updateFile, bool openWrite, bool updateLastDocProperties)
        {            
            MemoryStream ms = null;

            try
            {
                // Replaces all attributes with Archive, which clears ReadOnly so FileMode.Create
                // can overwrite the file.
                if (openWrite && this.isReadOnly(file))
                    this.SetAttributesArchive(file);
                
                if (updateFile)
                {
                    // Loads content from the store first when it is not yet in memory.
                    ms = new MemoryStream(this.GetContentData());

                    using (System.IO.FileStream exportFile = new System.IO.FileStream(file, FileMode.Create, FileAccess.Write))
                    {                        
                        ms.WriteTo(exportFile);
                        exportFile.Flush();
                    }
                    // The copy carries the document's date, so only a later edit makes it newer.
                    File.SetLastWriteTime(file, this.DocDate);
                }

                // Runs even when updateFile is false, so the export date and path can be recorded
                // without writing bytes.
                if (updateLastDocProperties)
                {
                    this.LastDocExportDate = DateTime.Now;
                    this.LastDocExportFile = file;
                    this.Update();
                }                
            }
            catch 
            {
                return false;
            }
            finally
            {
                if(ms != null)
                    ms.Dispose();
            }

            return true;
                   
        }

        /// <summary>
        /// Prefers the last exported copy, then the original import path, and falls back to the
        /// bare file name when neither exists.
        /// </summary>
        internal string DocEditSource 
        {
            get
            {
                if (System.IO.File.Exists(this.LastDocExportFile))
                    return this.LastDocExportFile;

                if (System.IO.File.Exists(this.DocSource))
                    return this.DocSource;
                           
                return this.DocName;
            }
        }

        /// <summary>
        /// Returns MinValue when the file's time cannot be read.
        /// </summary>
        internal DateTime DocEditSourceLastModified()
        {
            DateTime result =  DateTime.MinValue;

            try
            {
                result = new System.IO.FileInfo(this.DocEditSource).LastWriteTime;
            }
            catch  
            { 
            }
            
            return result;
        }

        internal bool DocEditSourceWasModified()
        {
            // True only when the edit source's write time is later than DocDate, e.g. DocDate
            // 10:00 and the file saved at 10:05.
            return DocEditSourceLastModified().CompareTo(this.DocDate) > 0;
        }

        private bool isReadOnly(string file)
        {            
            bool ro = false;
           
            try
            {
                // Any failure, such as a missing file, yields false, so a missing target is simply
                // created by Export.
                ro = (System.IO.File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            }
            catch {}

            return ro;
        }
        
        private void SetAttributesArchive(string file)
        {
            try
            {
                System.IO.File.SetAttributes(file, FileAttributes.Archive);
            }
            catch { } 
        }

        internal delegate void CategoryChangingEventHandler(DocStoreItem sender, CategoryChangingEventArgs e);

        /// <summary>
        /// With no subscribers the change is always allowed; a subscriber sets Cancel to veto it.
        /// </summary>
        private bool OnCategoryChanging(string currentValue, string newValue)
        {
            CategoryChangingEventArgs args = new CategoryChangingEventArgs(currentValue, newValue);

            if (CategoryChanging != null)
            {
                CategoryChanging(this, args);
            }

            return !args.Cancel;
        }       

    }

    /// <summary>
    /// Carries the old and new category to CategoryChanging subscribers, who can veto the change
    /// through Cancel.
    /// </summary>
    internal class CategoryChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public CategoryChangingEventArgs(string currentValue, string newValue)
        {
            this.CurrentValue = currentValue;
            this.NewValue = newValue;
        }
        
        public string CurrentValue { get; private set; }
        public string NewValue { get; private set; }        
    }
}
