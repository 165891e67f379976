/*
 * A service that is run with a shell and later disposed.
 */
namespace SelteRix
{
	public interface IShellService
	{
		void Run(IShell runningShell);
		void Dispose();
	}
}
