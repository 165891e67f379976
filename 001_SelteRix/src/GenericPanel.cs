/*
 * Supplies the shared state and frame handling for working-area panels: sizes in lines and
 * columns, a grid position, growth flags, and a PanelFrame that mirrors position and size.
 * Construction sets 1 by 1 defaults, creates the frame and places it at the origin. Load copies
 * the name and refresh support to the frame, lets the gadget build its content, and shows the
 * frame. Dispose hides progress and releases the frame. Derived classes provide the gadget, the
 * Windows Forms container and Run, while ShowContainer and HideContainer marshal visibility
 * changes onto the container's UI thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SelteRix
{
    public abstract class GenericPanel : IWorkingAreaPanel
    {
        /// <summary>
        /// Initialize runs before any derived constructor. It uses only fields and the frame, not
        /// the abstract Gadget or Container, which a derived class may not have set up yet.
        /// </summary>
        public GenericPanel()
        {
            Initialize();
        }

        private void Initialize()
        {
            _Name = "Panel";

            // The fields are written directly here, and Height and Width are then set to match,
            // giving a 1 by 1 panel that cannot grow.
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = false;

            Height = _PreferredHeight;
            Width = _PreferredWidth;

            // The frame must exist before the Position call below, which writes its Left and Top.
            _PanelFrame = new PanelFrame();

            _MatrixPosition = new Point(0, 0);
            Position(new Point(0,0));
        }

        /// <summary>
        /// Display the container to make it visible in the workspace. 
        /// </summary>
        public void ShowContainer()
        {
            // Control.Invoke is synchronous, so from a worker thread this blocks until the UI
            // thread has shown the container. Container is read more than once here, so an
            // implementation should return the same control each time.
            if (Container.InvokeRequired)
            {
                Container.Invoke(new MethodInvoker(Container.Show));
            }
            else
            {
                Container.Show();
            }
        }

        /// <summary>
        /// Hide the container making it invisible in the workspace.
        /// </summary>
        public void HideContainer()
        {
            // Uses the same marshalling as ShowContainer, hiding the container instead of showing
            // it.
            if (Container.InvokeRequired)
            {
                Container.Invoke(new MethodInvoker(Container.Hide));
            }
            else
            {
                Container.Hide();
            }
        }

        #region Implementation of IWorkingAreaPanel

        protected Point _MatrixPosition;
        /// <summary>
        /// Explicit implementation, so MatrixPosition is reachable only through an
        /// IWorkingAreaPanel reference. Derived classes use the protected field instead.
        /// </summary>
        Point IWorkingAreaPanel.MatrixPosition
        {
            get { return _MatrixPosition; }
            set { _MatrixPosition = value; }
        }

        /// <summary>
        /// The default name of the panel. When Panels are arranged in the working area this name will be 
        /// used for the title of the panel unless a PanelTitleChanged event is raised.
        /// </summary>
        protected string _Name;
        public string Name
        {
            get { return _Name; }

            set { _Name = value; }
        }

        /// <summary>
        /// The preferred height of the panel (in lines). This height will be used when the Framework needs 
        /// to allocate space for the panel in the workspace.
        /// </summary>
        protected int _PreferredHeight;
        public int PreferredHeight
        {
            get { return _PreferredHeight; }

            // Setting the preferred height also resets the current height. If Height had grown to
            // 6, setting PreferredHeight to 4 leaves both at 4.
            set { _PreferredHeight = value; _Height = value; }
        }

        /// <summary>
        /// The preferred width of the panel (in columns). This width will be used when the Framework needs 
        /// to allocate space for the panel in the workspace.
        /// </summary>
        protected int _PreferredWidth;
        public int PreferredWidth
        {
            get { return _PreferredWidth; }

            // Also resets the current width, so any growth applied before is lost.
            set { _PreferredWidth = value; _Width = value; }
        }

        /// <summary>
        /// Can this panel's height be changed in the workspace? After making sure that the preferred
        /// space requirement for all panels has been allocated, the Framework will try to expand
        /// panels whose HeightCanGrow & WidthCanGrow properties are true (editable panels may have growable 
        /// width or height, but read-only panels should have non-growable heights)
        /// </summary>
        protected bool _HeightCanGrow;
        public bool HeightCanGrow
        {
            get { return _HeightCanGrow; }

            set { _HeightCanGrow = value; }
        }

        /// <summary>
        /// Can this panel's width be changed in the workspace? After making sure that the preferred
        /// space requirement for all panels has been allocated, the Framework will try to expand
        /// panels whose HeightCanGrow & WidthCanGrow properties are true (editable panels may have growable 
        /// width or height, but read-only panels should have non-growable widths)
        /// </summary>
        protected bool _WidthCanGrow;
        public bool WidthCanGrow
        {
            get { return _WidthCanGrow; }

            set { _WidthCanGrow = value; }
        }

        /// <summary>
        /// The height of the panel in lines. This height is used when arranging the panels in a workspace. This 
        /// height can differ from the preferred height if the Framework adjusts the panel heights 
        /// to make the most efficient use of the available space. This height will always be at least PreferredHeight.
        /// </summary>
        protected int _Height;
        public int Height
        {
            get { return _Height; }

            set { _Height = value; }
        }

        /// <summary>
        /// The width of the panel in columns. This width is used when arranging the panels in a workspace. This 
        /// width can differ from the preferred width if the Framework adjusts the panel heights 
        /// to make the most efficient use of the available space. This width will always be at least PreferredWidth.
        /// </summary>
        protected int _Width;
        public int Width
        {
            get { return _Width; }

            set { _Width = value; }
        }

        /// <summary>
        /// Return a reference to the panel's frame object.
        /// </summary>
        protected PanelFrame _PanelFrame;
        public IPanelFrame Frame
        {
            get { return _PanelFrame; }
        }
        
        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Perform necessary operations to prepare panel to be shown in a workspace. 
        /// </summary>
        public virtual void Load()
        {
            // The frame gets its name and refresh support before Gadget.Load. It is shown only
            // after the gadget's load returns, so a slow load delays the frame's appearance.
            _PanelFrame.Name = _Name;
            _PanelFrame.SupportsRefresh = Gadget.SupportsRefresh;

            Gadget.Load(this);

            _PanelFrame.Show();
        }

		/// <summary>
		/// Hide the loading progress and release the panel's frame. 
		/// </summary>
        public virtual void Dispose()
        {
            // Progress is hidden before the frame is released. Overrides should call this base
            // method so the frame is still disposed.
            _PanelFrame.HideLoadingProgress();
            _PanelFrame.Dispose();
        }

        /// <summary>
        /// Set the logical location of the panel's content and the Frame accordingly.
        /// </summary>
        /// <param name="gadgetPosition"></param>
        public void Position(Point gadgetPosition)
        {
            // Only the frame moves here; MatrixPosition is separate and stays unchanged.
            _PanelFrame.Left = gadgetPosition.X;
            _PanelFrame.Top = gadgetPosition.Y;
        }

        /// <summary>
        /// Set the logical size of the panel's content and the Frame accordingly.
        /// The logical size can differ from the actual screen size.
        /// </summary>
        /// <param name="gadgetSize">Size to set the gadget and frame too</param>
        public virtual void Resize(Size gadgetSize)
        {
            // Virtual so derived panels can resize their content as well, while the base sizes
            // only the frame.
            _PanelFrame.Width = gadgetSize.Width;
            _PanelFrame.Height = gadgetSize.Height;
        }
        #endregion

        /// <summary>
        /// Gadget control for the panel
        /// </summary>
        public abstract IWorkingAreaGadget Gadget { get; }

        /// <summary>
        /// Container control for the panel
        /// </summary>
        public abstract UserControl Container { get; }

        /// <summary>
        /// Function that creates the content of the panel. During this method
        /// the gadget should call BeginUpdate, create its underlying panel controls, and then call
        /// EndUpdate.
        /// </summary>
        public abstract void Run();
    }
}
