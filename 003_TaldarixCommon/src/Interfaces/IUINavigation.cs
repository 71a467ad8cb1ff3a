/*
 * Lets callers switch the user interface to a tab chosen by integer index.
 */
namespace Taldarix.Common.Interfaces
{
	public interface IUINavigation
	{
		void SelectTab(int whichTab);
	}
}
