/*
 * Gives a named page that owns one MatrixWorkspace and forwards panel, load, run and resize calls
 * to it. The Loaded and Resized flags record whether Load and Resize have run since the last
 * Dispose. Clear disposes the workspace and builds a fresh empty one under the same name.
 */
using System;
using static SelteRix.WorkingAreaShell;
using System.Windows.Forms;
using System.Drawing;

namespace SelteRix
{
	class Page
	{
	    /// <summary>
	    /// Public field for storing a loading failure; the page itself never sets or reads it.
	    /// </summary>
	    public Exception PageLoadingException;

		private String _Name;
        public String Name
        {
            get { 
                return _Name; 
            }
            set { 
                _Name = value; 
            }
        }

        private Boolean _Loaded;
        public Boolean Loaded 
        {
            get { 
                return _Loaded; 
            } }

        private Boolean _Resized;
        public Boolean Resized 
        {
            get { 
                return _Resized; 
            } }
        
        private IShellWorkspace _Workspace;
        public IShellWorkspace Workspace
        {
            get { 
                return _Workspace;
            }
        }

        public UserControl Container
        {
            get { 
                return _Workspace.Container;
            }
        }

        public Page(String name)
        {
            Initialize(name);
        }

        private void Initialize(string name)
		{
            _Name = name;
            // Always a MatrixWorkspace at origin 0,0, which is what makes the casts in EnableLink
            // and EnableAllLinks hold.
            _Workspace = new MatrixWorkspace();
            _Workspace.Position(new Point(0, 0));
		}

        public Boolean AddPanel(IWorkingAreaPanel panel)
        {
            return _Workspace.AddPanel(panel);
        }

        public void Load()
        {
            _Workspace.Load();
            _Loaded = true;
        }

        public void Run()
        {
            _Workspace.Run();
        }

        /// <summary>
        /// The name is kept, but panels, load and resize state are lost; panels must be added and
        /// Load called again.
        /// </summary>
        public void Clear()
        {
            Dispose();
            Initialize(_Name);
        }

        public void Dispose()
        {
            _Workspace.Dispose();
            _Loaded = false;
            _Resized = false;
        }

        public void Resize(Size pageSize)
        {
            _Workspace.Resize(pageSize);
            _Resized = true;
        }

        /// <summary>
        /// Forwards to the workspace's link handling, which IShellWorkspace does not offer, hence
        /// the cast.
        /// </summary>
        public void EnableLink(string commandId, bool enable)
        {
            ((MatrixWorkspace)_Workspace).EnableLink(commandId, enable);
        }

        public void EnableAllLinks(bool enable)
        {
            ((MatrixWorkspace)_Workspace).EnableAllLinks(enable);
        }
    }
}
