/*
 * Describes a workspace: a container control that takes panels through AddPanel, which returns a
 * bool, and can be loaded, run, positioned and resized.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SelteRix
{
	public interface IShellWorkspace
	{
		UserControl Container { get; }

		bool AddPanel(IWorkingAreaPanel panel);
		void Load();
		void Run();
		void Dispose();

		void Position(Point workspacePosition);
		void Resize(Size workspaceSize);
	}
}
