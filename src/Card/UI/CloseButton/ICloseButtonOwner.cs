/*
 * Interface for an object that reacts when its close button is clicked.
 */
namespace Belretec.Card.UI.CloseButton
{
	public interface ICloseButtonOwner
	{
		void ClickCloseButton();
	}
}
