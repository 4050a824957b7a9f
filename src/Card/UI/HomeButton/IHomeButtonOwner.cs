/*
 * Interface for an object that handles a click on its home button.
 */
namespace Belretec.Card.UI.HomeButton
{
	public interface IHomeButtonOwner
	{
		void ClickHomeButton();
	}
}
