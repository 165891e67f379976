/*
 * A gadget belongs to a shell, holds panel templates, creates panels by template name, and loads
 * and runs a given panel. Each of its events carries the panel concerned: background loading
 * starting, background loading ending, and an exception raised for that panel.
 */
using System.Windows.Forms;

namespace SelteRix
{
	public delegate void OnStartBackgroundLoad (IWorkingAreaPanel panel);
	public delegate void OnEndBackgroundLoad (IWorkingAreaPanel panel);
	public delegate void OnRaiseException (IWorkingAreaPanel panel, System.Exception panelException);
	
	public interface IWorkingAreaGadget
	{
		event OnStartBackgroundLoad	StartBackgroundLoad;
		event OnEndBackgroundLoad		EndBackgroundLoad;
		event OnRaiseException			RaiseException;

		IShell Shell {get; set;}
		PanelTemplates PanelTemplates { get; }
		string Name { get; set; }
		bool SupportsRefresh { get; set;}

		IWorkingAreaPanel CreatePanel(string templateName, string templateParameters, string name);
		void LoadPanelTemplatesConfiguration();
		void Load(IWorkingAreaPanel panel);
		void Run(IWorkingAreaPanel panel);
		void Dispose();
	}
}
