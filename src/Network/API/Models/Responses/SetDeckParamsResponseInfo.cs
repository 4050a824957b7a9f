namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Carries no fields; UserCardManager writes the sent cards to the deck cache.
	/// </summary>
	[InfoType("SetDeckParamsResponseInfo")]
	public class SetDeckParamsResponseInfo : ResponseInfoBase
	{
		public SetDeckParamsResponseInfo() {}

		public override string ToString()
		{
			var item = "SetDeckParamsResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
