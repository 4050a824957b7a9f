/*
 * An empty answer to the ready-for-battle call. ToString prints just the type name and empty
 * parentheses.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("ReadyForBattleResponseInfo")]
	public class ReadyForBattleResponseInfo : ResponseInfoBase
	{
		public ReadyForBattleResponseInfo() {}

		public override string ToString()
		{
			var item = "ReadyForBattleResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
