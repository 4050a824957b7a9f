/*
 * Pairs a treasureId with a long value named particular. The class stores both as given and only
 * formats them in ToString.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("StageCostInfo")]
	public class StageCostInfo : InfoBase
	{
		public long treasureId;
		public long particular;

		public StageCostInfo() {}

		public StageCostInfo(
			long treasureId,
			long particular
		)
		{
			this.treasureId = treasureId;
			this.particular = particular;
		}

		public override string ToString()
		{
			var item = "StageCostInfo"
				+ " ( "
				+ "treasureId: " + treasureId
				+ ", particular: " + particular
				+ ")";
			return item;
		}
	}
}
