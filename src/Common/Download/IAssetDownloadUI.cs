/*
 * Interface for a download screen: a hook after resources init, and whether its gauge shows.
 */
namespace Belretec.Common.Download
{
	public interface IAssetDownloadUI
	{
		void PostInitResources();

		bool IsGaugeVisible { get; }
	}
}
