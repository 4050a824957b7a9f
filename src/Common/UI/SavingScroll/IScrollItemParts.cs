/*
 * Scroll item parts that are initialized with an id, or hidden.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public interface IScrollItemParts
	{
		void Init(long id);

		void Hide();
	}
}
