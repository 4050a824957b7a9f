using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// One page of the present box and the number of presents in it.
	/// </summary>
	[InfoType("PresentListResponseInfo")]
	public class PresentListResponseInfo : ResponseInfoBase
	{
		public int count;
		public List<PresentBoxInfo> presentBoxList;

		public PresentListResponseInfo() {}

		public PresentListResponseInfo(
			int count,
			List<PresentBoxInfo> presentBoxList
		)
		{
			this.count = count;
			this.presentBoxList = presentBoxList;
		}

		public override string ToString()
		{
			var item = "PresentListResponseInfo"
				+ " ( "
				+ "count: " + count
				+ ", presentBoxList: " + presentBoxList
				+ ")";
			return item;
		}
	}
}
