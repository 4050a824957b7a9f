/*
 * Extends OperationInfo rather than InfoBase and adds only a color value, stored as a plain int.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("SkillInfo")]
	public class SkillInfo : OperationInfo
	{
		public int color;

		public SkillInfo() {}

		public SkillInfo(
			int color
		)
		{
			this.color = color;
		}

		public override string ToString()
		{
			var item = "SkillInfo"
				+ " ( "
				+ "color: " + color
				+ ")";
			return item;
		}
	}
}
