namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Carries no fields; what a serial code gives is sent to the present box.
	/// </summary>
	[InfoType("SerialCodeResponseInfo")]
	public class SerialCodeResponseInfo : ResponseInfoBase
	{
		public SerialCodeResponseInfo() {}

		public override string ToString()
		{
			var item = "SerialCodeResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
