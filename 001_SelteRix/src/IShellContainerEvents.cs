/*
 * IDispatch COM callbacks for running a command, fetching configuration or a panel's cached data
 * through out parameters, and persisting cached data.
 */
using System.Runtime.InteropServices;

namespace SelteRix
{
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IShellContainerEvents
	{
		void Execute(string linkCaption, string commandId, string commandData);
		void RequestConfiguration(out string workingAreaConfiguration);
		void RequestCachedData(string panelId, out string cachedData);
		void PersistCachedData(string panelId, string cachedData);
	}
}
