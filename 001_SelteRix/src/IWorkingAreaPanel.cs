/*
 * Templates hold a panel's name, preferred size and grow flags and create panels for a gadget.
 * Panels carry the same values plus their actual size and MatrixPosition. In the grid layout,
 * sizes count cells, and MatrixPosition stores the column as X and the row as Y, both 1-based.
 */
using System.Drawing;
using System.Windows.Forms;
		
namespace SelteRix
{
	public interface IWorkingAreaPanelTemplate
	{
		string Name { get; set; }
		int PreferredHeight { get; set; }
		int PreferredWidth { get; set; }
		bool HeightCanGrow { get; set; }
		bool WidthCanGrow { get; set; }

		IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters);
		IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters);
		void Dispose();
	}

	public interface IWorkingAreaPanel
	{
		string Name { get; set; }
		int PreferredHeight { get; set; }
		int PreferredWidth { get; set; }
		bool HeightCanGrow { get; set; }
		bool WidthCanGrow { get; set; }
		int Height { get; set; }
		int Width { get; set; }
		Point MatrixPosition { get; set; }
		IWorkingAreaGadget Gadget { get; }
		IPanelFrame Frame { get; }
		UserControl Container { get; }

		void Load();
		void Run();
		void Position(System.Drawing.Point panelPosition);
		void Resize(System.Drawing.Size panelSize);
		void Dispose();
	}
}
