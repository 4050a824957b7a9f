/*
 * Holds a stage's flags, keyed by stageId. isNew and isClear are independent booleans, so all four
 * combinations are possible; both default to false.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("StageRecordInfo")]
	public class StageRecordInfo : InfoBase
	{
		public long stageId;
		public bool isNew;
		public bool isClear;

		public StageRecordInfo() {}

		public StageRecordInfo(
			long stageId,
			bool isNew,
			bool isClear
		)
		{
			this.stageId = stageId;
			this.isNew = isNew;
			this.isClear = isClear;
		}

		public override string ToString()
		{
			var item = "StageRecordInfo"
				+ " ( "
				+ "stageId: " + stageId
				+ ", isNew: " + isNew
				+ ", isClear: " + isClear
				+ ")";
			return item;
		}
	}
}
