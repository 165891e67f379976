/*
 * Three preview panel cases: existing, new or free, valued 0 to 2.
 */
namespace SelteRix
{
	enum PreviewPanelTypes
	{
		ExistingPanel, NewPanel, FreePanel
	}
}
