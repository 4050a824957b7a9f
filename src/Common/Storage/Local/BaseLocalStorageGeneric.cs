
/*
 * Local storage contract with a single member, a cache clear.
 */
namespace Belretec.Common.Storage.Local
{
	public interface BaseLocalStorageGeneric
	{
		void ClearCache();
	}
}
