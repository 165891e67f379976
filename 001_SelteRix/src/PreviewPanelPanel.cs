/*
 * Lightweight IWorkingAreaPanel used only in layout previews: it holds size and position values
 * and a PreviewPanelFrame, and has no container or gadget (both return null). Run colours the
 * frame by role (light gray for existing, white for new, dark gray for free) and shows it.
 * Position and Resize move and size the frame directly, and Load copies the name onto it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SelteRix
{
	class PreviewPanelPanel : IWorkingAreaPanel
	{
		private Point _MatrixPosition;
		private string _Name;
		private int _PreferredHeight;
		private int _PreferredWidth;
		private bool _HeightCanGrow;
		private bool _WidthCanGrow;
		private int _Height;
		private int _Width;
		private PreviewPanelTypes _PreviewType;

		private PreviewPanelFrame _PanelFrame;

		public PreviewPanelPanel()
		{
			Initialize();
		}

		private void Initialize()
		{
			_Name = "PreviewPanel";
			_PreferredHeight = _PreferredWidth = 1;
			// Unlike real panels, a preview panel does not grow unless the template says so.
			_HeightCanGrow = _WidthCanGrow = false;
			// resize panel
		    Height = _PreferredHeight;
			Width = _PreferredWidth;
			// frame
			_PanelFrame = new PreviewPanelFrame();
			// initialize properties
			_MatrixPosition = new Point(0, 0);
			// Starts at matrix cell 0,0 with the frame at the origin.
			Position(new Point(0, 0));
			// Default role; MatrixWorkspacePreview switches it for highlighted panels and for
			// blank fillers.
			_PreviewType = PreviewPanelTypes.ExistingPanel;
		}

		internal PreviewPanelTypes PreviewType
		{
			set
			{
				_PreviewType = value;
			}
			get
			{
				return _PreviewType;
			}
		}

		/// <summary>
		/// Explicit interface member, so it is reachable only through IWorkingAreaPanel.
		/// </summary>
		Point IWorkingAreaPanel.MatrixPosition
		{
			set
			{
				_MatrixPosition = value;
			}
			get
			{
				return _MatrixPosition;
			}
		}

		public string Name
		{
			set
			{
				_Name = value;
			}
			get
			{
				return _Name;
			}
		}

		public int PreferredHeight
		{
			set
			{
				_PreferredHeight = value;
		        // Setting the preferred height also sets the current Height: PreferredHeight = 2
		        // gives Height 2 until Height is set separately.
		        _Height = value;
			}
			get
			{
				return _PreferredHeight;
			}
		}

		public int PreferredWidth
		{
			set
			{
				_PreferredWidth = value;
		        // Keeps Width in step with the preferred width, just as PreferredHeight does for
		        // Height.
		        _Width = value;
			}
			get
			{
				return _PreferredWidth;
			}
		}

		public bool HeightCanGrow
		{
			set
			{
				_HeightCanGrow = value;
			}
			get
			{
				return _HeightCanGrow;
			}
		}

		public bool WidthCanGrow
		{
			set
			{
				_WidthCanGrow = value;
			}
			get
			{
				return _WidthCanGrow;
			}
		}

		public int Height
		{
			set
			{
				_Height = value;
			}
			get
			{
				return _Height;
			}
		}

		public int Width
		{
			set
			{
				_Width = value;
			}
			get
			{
				return _Width;
			}
		}

		public IPanelFrame Frame
		{
			get
			{
				return _PanelFrame;
			}
		}

		public UserControl Container
		{
			get
			{
				return null;
			}
		}

		public IWorkingAreaGadget Gadget
		{
			get
			{
				return null;
			}
		}

		public void Load()
		{
            _PanelFrame.Name = _Name;
		}

		public void Run()
		{
			// Any other role leaves the frame's colour unchanged.
			switch (_PreviewType)
			{
				case PreviewPanelTypes.ExistingPanel:
					_PanelFrame.Client.BackColor = Color.LightGray;
			        break;
				case PreviewPanelTypes.NewPanel:
					_PanelFrame.Client.BackColor = Color.White;
			        break;
				case PreviewPanelTypes.FreePanel:
					_PanelFrame.Client.BackColor = Color.DarkGray;
					break;
			}
			_PanelFrame.Show();
		}

		public void Dispose()
		{
			_PanelFrame.Dispose();
		}

		public void Position(Point gadgetPosition)
		{
			_PanelFrame.Left = gadgetPosition.X;
			_PanelFrame.Top = gadgetPosition.Y;
		}

		public void Resize(Size gadgetSize)
		{
			_PanelFrame.Width = gadgetSize.Width;
			_PanelFrame.Height = gadgetSize.Height;
		}
	}
}
