namespace Belretec.Card.UI.BackButton
{
	/// <summary>
	/// Implemented by screens that react when their back button is clicked.
	/// </summary>
	public interface IBackButtonOwner
	{
		void ClickBackButton();
	}
}
