/*
 * Frame around a panel; panels add their content to its Client area.
 */
using System.Windows.Forms;

namespace SelteRix
{
	public interface IPanelFrame
	{
		Panel Client { get; }
		string Name { get; set; }
		bool SupportsRefresh { get; set; }
	}
}
