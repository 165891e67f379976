/*
 * Describes a shell that exposes context, services and gadgets, loads their configuration, and
 * runs, refreshes and disposes them.
 */
using System.Windows.Forms;

namespace SelteRix
{
	public interface IShell
	{
		ShellContext Context { get; }
		Services Services { get; }
		Gadgets Gadgets { get; }
		UserControl Container { get; }
		void LoadGadgetsConfiguration();
		void LoadConfiguration();
		void Run();
		void Refresh();
		void Dispose();
	}
}
