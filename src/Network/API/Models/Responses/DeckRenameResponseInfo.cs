/*
 * Has no fields, so a rename reply carries no data; ToString yields just the type name and empty
 * parentheses.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("DeckRenameResponseInfo")]
	public class DeckRenameResponseInfo : ResponseInfoBase
	{
		public DeckRenameResponseInfo() {}

		public override string ToString()
		{
			var item = "DeckRenameResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
