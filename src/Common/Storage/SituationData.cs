/*
 * Situation rows hold only a note, and their storage adds nothing to the base.
 */
namespace Belretec.Common.Storage
{
	public class SituationData : BaseStorageData
	{
		public string note; // 説明
	}


	public class SituationStorage : Storage.BaseStorage<SituationStorage, SituationData>
	{
		public SituationStorage() { }
	}
}
