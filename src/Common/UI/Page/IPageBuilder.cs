/*
 * Page change callbacks, each given the old and new page ids and the page count.
 */
using Belretec.Common.Enum;
using Belretec.Common.Talk;

namespace Belretec.Common.UI.Page
{
	public interface IPageBuilder
	{
		void OnPageOpen(int oldPageId, int newPageId, int pageCount);

		void OnPageClose(int oldPageId, int newPageId, int pageCount);
	}
}
