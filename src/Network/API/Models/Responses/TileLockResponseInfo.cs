namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Carries no fields; UserIslandManager writes the sent locks to the owned-tiles cache.
	/// </summary>
	[InfoType("TileLockResponseInfo")]
	public class TileLockResponseInfo : ResponseInfoBase
	{
		public TileLockResponseInfo() {}

		public override string ToString()
		{
			var item = "TileLockResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
