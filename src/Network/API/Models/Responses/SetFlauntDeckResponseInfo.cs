namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Carries no fields; UserCardManager writes the sent cards to the flaunt cache.
	/// </summary>
	[InfoType("SetFlauntDeckResponseInfo")]
	public class SetFlauntDeckResponseInfo : ResponseInfoBase
	{
		public SetFlauntDeckResponseInfo() {}

		public override string ToString()
		{
			var item = "SetFlauntDeckResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
