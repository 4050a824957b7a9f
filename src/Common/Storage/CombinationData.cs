/*
 * Combination rows carry a priority and a note, and their storage adds nothing to the base
 * storage.
 */
namespace Belretec.Common.Storage
{
	public class CombinationData : BaseStorageData
	{
		public int priority; // 優先度

		public string note; // 説明
	}


	public class CombinationStorage : Storage.BaseStorage<CombinationStorage, CombinationData>
	{
		public CombinationStorage() { }
	}
}
