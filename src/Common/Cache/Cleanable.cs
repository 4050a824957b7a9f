
/*
 * Interface for an object whose cache can be cleaned through one call.
 */
namespace Belretec.Common.Cache
{
	public interface Cleanable
	{
		void CleanCache();
	}
}
