/*
 * An empty scene argument; when present, the title scene starts a tutorial resource check on
 * entrance.
 */
namespace Belretec.Title
{
	public class DownloadAfterTutorialArgument
	{
	}
}
