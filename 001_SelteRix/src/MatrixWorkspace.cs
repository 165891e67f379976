/*
 * Lays panels out on a grid of equal cells, two columns and up to eight rows by default, with
 * panel sizes counted in whole cells and positions starting at 1. AddPanel places each panel at
 * the first position where the MatrixWorkspaceLayout says it fits. Load puts the frames into the
 * container, widens or lengthens growable panels into free cells and lays them out at the current
 * cell size, and Run wires gadget events
 * and starts every panel. Resize turns the window size into one cell size, and each panel's pixel
 * size and position come from that cell size, the margins, the padding and the container's scroll
 * offset.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace SelteRix
{
    /// <summary>
    /// A workspace with matrix layout, where panels are added along rows, then along columns.
    /// Growable panels, panels with varying width or height, adding panels with specific positions not allowed in 
    /// this type of workspace. 
    /// </summary>
    public class MatrixWorkspace : IShellWorkspace
    {
        /// <summary>
        /// _Container hosts the panel frames; _CreatedContainer records whether this class built
        /// the container and so must dispose it.
        /// </summary>
        private UserControl _Container;
        protected int _MaxPanels;
        private int _MaxColumns, _MaxRows;
        /// <summary>
        /// _MaxVisibleRows sets how many rows share the window height when the cell height is
        /// computed, and it also limits vertical growth; _MaxRows limits where a panel may be
        /// added.
        /// </summary>
        protected int _MaxVisibleRows;
        protected Size _ClientSize; // reduced workspace area (without scrolls)
        private Panels _Panels;
        private MatrixWorkspaceLayout _Layout;
        private Size _Padding, _Margin, _MinSize;
        private bool _CreatedContainer;
        /// <summary>
        /// Cell size in pixels, recomputed by CalculatePanelSize; a panel spanning several cells
        /// also covers the padding between them.
        /// </summary>
        private Size _PanelSize;

        #region Properties

        public Size PanelTypeSize
        {
            get { return _PanelSize; }
        }

        public int MaxColumns
        {
            get
            {
                return _MaxColumns;
            }
            set
            {
                _MaxColumns = value;
            }
        }

        public int MaxRows
        {
            get
            {
                return _MaxRows;
            }
            set
            {
                _MaxRows = value;
            }
        }

        public Size Padding
        {
            get
            {
                return _Padding;
            }
            set
            {
                // This setter and the Margin setter recompute the cell size at once but move no
                // panel. Because _PanelSize is already updated, a later Resize with the same
                // window size sees no change, so a subclass must call ResizeAllPanels.
                _Padding = value;
                CalculatePanelSize();
            }
        }

        public Size Margin
        {
            get
            {
                return _Margin;
            }
            set
            {
                _Margin = value;
                CalculatePanelSize();
            }
        }

        public Size MinSize
        {
            get
            {
                return _MinSize;
            }
            set
            {
                _MinSize = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a MatrixWorkspace with a default view container (a WorkspaceViewContainer needs to be created and laid out by the panel frame container
        /// that will hold it, or in a FlowLayoutPanel), plus contains a collection of WorkspaceViewPanel objects. Typical 2 columns layout is used, sufficient for 
        /// our reporting services framework.
        /// </summary>
        public MatrixWorkspace()
        {
            _Container = new MatrixWorkspaceContainer(this);
            _CreatedContainer = true; // created the view container, will be disposed by us
            Initialize();
        }

        /// <summary>
        /// Constructs a MatrixWorkspace with a specific view container, plus contains a collection of WorkspaceViewPanel objects. Typical 2 columns layout 
        /// is used, sufficient for our reporting services framework.
        /// </summary>
        /// <param name="viewContainer">A workspace container, created by some other means (e.g. in the visual form designer). A full screen container should be added
        /// to the parent form so that there is at least one automatic scroll bar that allows to access panels outside visible workspace area. E.g. thru a 
        /// Panel with dock=Fill and AutoScroll=true.</param>
        public MatrixWorkspace(UserControl viewContainer)
        {
            _Container = viewContainer;
            _CreatedContainer = false;
            Initialize();
        }

        private void Initialize()
        {
            _MaxPanels = 16; // as an example, up to 16 panels, can be overriden in subclasses. Automatic scroll bar should appear if more panels have been added.
            _MaxColumns = 2; // as an example, 2 columns. Can be overridden in subclasses.
            // Size is a value type, so _Margin and _Padding get separate copies, and zeroing
            // _Margin.Height below leaves _Padding at 15 by 15.
            _Margin = _Padding = new Size(15, 15); // as an example, 15 pixels padding. Can be overridden in subclasses.

            _Margin.Height = 0; // left free space for scroll bar control to appear if needed.

            // as an example, 800 pixels wide and 600 pixels high as the absolute minimum size for any panel; rough estimation
            decimal folga = (decimal)(800 - 2 * _Margin.Width + _Padding.Width) / 3;
            // The minimum cell fits three columns in 800 pixels and four rows in 600, using the
            // same formula as CalculatePanelSize: (800 - 30 + 15) / 3 - 15 floors to 246 wide, and
            // (600 - 0 + 15) / 4 - 15 floors to 138 high.
            folga -= (decimal)_Padding.Width;
            int minWidth = (int)Math.Floor(folga);

            folga = (decimal)(600 - 2 * _Margin.Height + _Padding.Height) / 4;
            folga -= (decimal)_Padding.Height;
            int minHeight = (int)Math.Floor(folga);

            _MinSize = new Size(minWidth, minHeight);

            _MaxRows = (int)Math.Ceiling((decimal)_MaxPanels / _MaxColumns);

            // A working area taller than 800 pixels shares its height among 4 rows, one above 700
            // among 3, and any other among 2; a 768-pixel working area gets 3.
            if (Screen.PrimaryScreen.WorkingArea.Height > 800)
            {
                _MaxVisibleRows = 4;
            }
            else if (Screen.PrimaryScreen.WorkingArea.Height > 700)
            {
                _MaxVisibleRows = 3;
            }
            else
            {
                _MaxVisibleRows = 2;
            }

            _PanelSize = new Size(0, 0);
            _ClientSize = _Container.Size;
            _Panels = new Panels();
            // Needs _Panels and all the sizes set above. It creates _Layout, which
            // CalculatePanelSize and the Padding and Margin setters read.
            ResetMatrixLayout();
        }

        #endregion

        public void ResetMatrixLayout()
        {
            // Existing panels are disposed before a new, empty layout replaces the old one.
            if (_Panels.Count > 0)
            {
                _Panels.Dispose();
            }
            _Layout = new MatrixWorkspaceLayout(_MaxColumns, _MaxRows);
            _Layout.Columns = _MaxColumns;
            CalculatePanelSize();
        }

        #region Link Control

        public void EnableLink(string commandId, bool enable)
        {
            MethodInfo mi;
            object[] mArgs;
            foreach (IWorkingAreaPanel panel in _Panels)
            {
                // Panels are called by reflection, so any panel type with a public method of this
                // name takes part and others are skipped; the method must accept a string and a
                // bool, in that order.
                mi = panel.GetType().GetMethod("EnableLink");
                if (mi != null)
                {
                    mArgs = new object[2];
                    mArgs[0] = commandId;
                    mArgs[1] = enable;
                    mi.Invoke(panel, mArgs);
                }
            }
        }

        public void EnableAllLinks(bool enable)
        {
            MethodInfo mi;
            object[] mArgs;
            foreach (IWorkingAreaPanel panel in _Panels)
            {
                mi = panel.GetType().GetMethod("EnableAllLinks");
                if (mi != null)
                {
                    mArgs = new object[1];
                    mArgs[0] = enable;
                    mi.Invoke(panel, mArgs);
                }
            }
        }
        #endregion

        protected bool CalculatePanelSize()
        {
            bool changed = false;

            // Cell width is floor((client width - 2 margins + padding) / columns) - padding, so
            // the columns and the gaps between them fill the width. A 1000 by 800 client with 2
            // columns and 4 visible rows gives floor(985 / 2) - 15 = 477 wide and floor(815 / 4) -
            // 15 = 188 high.
            decimal folga = (decimal)(_ClientSize.Width - 2 * _Margin.Width + _Padding.Width) / _Layout.Columns;
            int tempWidth = (int)Math.Floor(folga) - _Padding.Width;
            // A cell smaller than MinSize is clamped up to it, so the grid can then be larger than
            // the client area.
            if (tempWidth < _MinSize.Width)
            {
                tempWidth = _MinSize.Width;
            }

            folga = (decimal)(_ClientSize.Height - 2 * _Margin.Height + _Padding.Height) / _MaxVisibleRows;
            int tempHeight = (int)Math.Floor(folga) - _Padding.Height;
            if (tempHeight < _MinSize.Height)
            {
                tempHeight = _MinSize.Height;
            }

            // Reports a change only when a dimension differs. Because of the flooring, a small
            // window change can leave the cell size as it was, and Resize then skips relayout.
            if (tempWidth != _PanelSize.Width || tempHeight != _PanelSize.Height)
            {
                changed = true;
            }

            _PanelSize = new Size(tempWidth, tempHeight);

            return changed;
        }

        private void ResizeContainer()
        {
            // Two 477-pixel columns give 2 * (477 + 15) - 15 + 30 = 999, and the container is then
            // set to 999 - 15 - 2 = 982 wide. The height uses the layout's row count in the same
            // way.
            int preferedWidth = _Layout.Columns * (_PanelSize.Width + _Padding.Width) - _Padding.Width + (2 * _Margin.Width);
            int preferedHeight = _Layout.Rows * (_PanelSize.Height + _Padding.Height) - Padding.Height + (2 * _Margin.Height);
            _Container.Width = preferedWidth - _Margin.Width - 2;
            _Container.Height = preferedHeight;
        }

        protected void ResizeAllPanels()
        {
            foreach (IWorkingAreaPanel panel in _Panels)
            {
                ResizePanel(panel);
            }
        }

        private void ResizePanel(IWorkingAreaPanel panel)
        {
            Size preferedSize = new Size(0, 0);
            // Panel width and height are counted in cells, and a span also covers the padding
            // between its cells: two 477-pixel columns make 2 * 492 - 15 = 969 pixels.
            preferedSize.Width = panel.Width * (_PanelSize.Width + _Padding.Width) - _Padding.Width;
            preferedSize.Height = panel.Height * (_PanelSize.Height + _Padding.Height) - _Padding.Height;
            panel.Resize(preferedSize);
            panel.Position(LayoutToClientPosition(panel.MatrixPosition));
        }

        public bool AddPanel(IWorkingAreaPanel panel)
        {
            Point position = new Point(0, 0);
            // The position comes back as (column, row), but the layout takes row then column.
            bool result = TryAddPanel(panel, out position);
            if (result)
            {
                _Layout.FitPanel(panel, position.Y, position.X);
                _Panels.Add(panel);
            }
            return result;
        }

        private void GrowPanel(IWorkingAreaPanel panel)
        {
            int col = 0;
            int row = 0;
            panel.Width = panel.PreferredWidth;
            panel.Height = panel.PreferredHeight;

            if (panel.WidthCanGrow)
            {
                // Extends one column at a time, starting just right of the preferred width, while
                // every cell in the panel's rows is free and the column is still within the grid.
                // A 1x1 panel in column 1 of a 2-column grid, with column 2 free, becomes 2 cells
                // wide.
                col = panel.MatrixPosition.X + panel.PreferredWidth;
                for (; col <= _Layout.Columns; col++)
                {
                    bool allFree = true;
                    for (row = panel.MatrixPosition.Y; row <= panel.MatrixPosition.Y + panel.PreferredHeight - 1; row++)
                    {
                        if (!_Layout.IsCellFree(row, col))
                        {
                            allFree = false;
                            break;
                        }
                    }
                    if (allFree == false)
                    {
                        break;
                    }
                    panel.Width++;
                }
            }

            if (panel.HeightCanGrow)
            {
                // Height grows after width and checks the widened span. It stops at
                // _MaxVisibleRows rather than _MaxRows.
                row = panel.MatrixPosition.Y + panel.PreferredHeight;
                for (; row <= this._MaxVisibleRows; row++)
                {
                    bool allFree = true;
                    for (col = panel.MatrixPosition.X; col <= panel.MatrixPosition.X + panel.Width - 1; col++)
                    {
                        if (!_Layout.IsCellFree(row, col))
                        {
                            allFree = false;
                            break;
                        }
                    }
                    if (allFree == false)
                    {
                        break;
                    }
                    panel.Height++;
                }
            }

            _Layout.FitPanel(panel, panel.MatrixPosition.Y, panel.MatrixPosition.X);
        }


        private Point LayoutToClientPosition(Point position)
        {
            Point preferedPosition = new Point();
            // Positions start at 1: column 2 with 477-pixel cells starts at 15 + 1 * 492 = 507.
            preferedPosition.X = _Margin.Width + ((position.X - 1) * (_PanelSize.Width + _Padding.Width));
            preferedPosition.Y = _Margin.Height + ((position.Y - 1) * (_PanelSize.Height + _Padding.Height));

            // AutoScrollPosition is negative once the container is scrolled, so adding it keeps
            // panels aligned with the scrolled content.
            preferedPosition.X += _Container.AutoScrollPosition.X;
            preferedPosition.Y += _Container.AutoScrollPosition.Y;
            return preferedPosition;
        }

        public bool TryAddPanel(IWorkingAreaPanel panel)
        {
            Point unused = Point.Empty;
            return (TryAddPanel(panel, out unused));
        }

        private bool TryAddPanel(IWorkingAreaPanel panel, out Point panelPosition)
        {
            int col = 0;
            int row = 0;

            // search for free cell
            bool panelFits = false;

            for (row = 1; row <= _Layout.Rows; row++)
            {
                for (col = 1; col <= _Layout.Columns; col++)
                {
                    if (panelFits = _Layout.DoesPanelFit(panel, row, col))
                    {
                        break;
                    }
                }
                if (panelFits)
                {
                    break;
                }
            }

            // no free cells, try to allocate in new row
            if (!panelFits)
            {
                // When no position fits, the panel goes to column 1 of the row after the layout's
                // last row.
                col = 1;
                row = _Layout.Rows + 1;
            }

            panelPosition = new Point(col, row);

            // The result depends only on bounds: the panel's preferred span must end within the
            // columns and within _MaxRows. A panel 2 cells wide fits only in column 1 of a
            // 2-column grid, since 1 + 2 - 1 = 2.
            if ((col + panel.PreferredWidth - 1 > _Layout.Columns) || (row + panel.PreferredHeight - 1 > _MaxRows))
            {
                panelFits = false;
            }
            else
            {
                panelFits = true;
            }

            return panelFits;
        }

        public void Dispose()
        {
            _Panels.Dispose();
            // A container passed in by the caller stays alive; only one built by the parameterless
            // constructor is disposed.
            if (_CreatedContainer)
            {
                _Container.Dispose();
            }
        }

        #region IShellWorkspace Members

        public UserControl Container
        {
            get { return _Container; }
        }

        public void Load()
        {
            // add all panels to the containter client area
            foreach (IWorkingAreaPanel item in _Panels)
            {
                // All frames are added before any panel grows, and panels grow in the order they
                // were added.
                _Container.Controls.Add((UserControl)item.Frame);
            }

            // expand panels horizontally and vertically
            foreach (IWorkingAreaPanel item in _Panels)
            {
                GrowPanel(item);
            }

            // Lays the grown panels out at the current cell size, since a later Resize that
            // leaves the cell size as it is moves nothing.
            ResizeAllPanels();
            ResizeContainer();
        }

        public void Run()
        {
            foreach (IWorkingAreaPanel item in _Panels)
            {
                // Panels without a gadget are still loaded and run, but they get no progress or
                // error handling.
                if (item.Gadget != null)
                {
                    item.Gadget.StartBackgroundLoad += new OnStartBackgroundLoad(Panel_StartBackgroundLoad);
                    item.Gadget.EndBackgroundLoad += new OnEndBackgroundLoad(Panel_EndBackgroundLoad);
                    item.Gadget.RaiseException += new OnRaiseException(Panel_RaiseException);
                }
                item.Load();
            }

            // Every panel is loaded in the first loop before any panel runs in the second.
            foreach (IWorkingAreaPanel item in _Panels)
            {
                item.Run();
            }
        }

        private void Panel_RaiseException(IWorkingAreaPanel panel, Exception panelException)
        {
            // An exception flagged with the TemporaryException key in Data keeps the panel content
            // visible, and any other exception hides it; both show the error on the frame.
            if (!panelException.Data.Contains(WorkingAreaShell.RecoverableExceptionId))
            {
                panel.Container.Visible = false;
            }
            ((PanelFrame)panel.Frame).SetErrorInfo(panelException);
        }

        private void Panel_EndBackgroundLoad(IWorkingAreaPanel panel)
        {
            // Only panels held by this workspace react, since the panel is matched by reference.
            foreach (IWorkingAreaPanel item in _Panels)
            {
                if (item == panel)
                {
                    ((PanelFrame)item.Frame).HideLoadingProgress();
                    ((GenericPanel)item).ShowContainer();
                    break;
                }
            }
        }

        private void Panel_StartBackgroundLoad(IWorkingAreaPanel panel)
        {
            foreach (IWorkingAreaPanel item in _Panels)
            {
                if (item == panel)
                {
                    ((GenericPanel)item).HideContainer();
                    ((PanelFrame)item.Frame).ShowLoadingProgress();
                    break;
                }
            }
        }

        public void Resize(Size workspaceSize)
        {
            // Layout is suspended so the panel moves and the container size change are applied
            // together; nothing moves unless the cell size changed.
            _Container.SuspendLayout();

            _ClientSize = workspaceSize;

            if (CalculatePanelSize())
            {
                ResizeAllPanels();
                ResizeContainer();
            }
            _Container.ResumeLayout();
        }

        public void Position(Point workspacePosition)
        {
            _Container.Left = workspacePosition.X;
            _Container.Top = workspacePosition.Y;
        }

        #endregion

    }
}
