namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Carries no fields; UserCardManager writes the sent locks to the owned-cards cache.
	/// </summary>
	[InfoType("LockResponseInfo")]
	public class LockResponseInfo : ResponseInfoBase
	{
		public LockResponseInfo() {}

		public override string ToString()
		{
			var item = "LockResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
