/*
 * Holds one string key-value pair attached to tutorial progress. Both may be null, and nothing
 * here stops two entries in one list from sharing a key.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("TutorialProgressMetaInfo")]
	public class TutorialProgressMetaInfo : InfoBase
	{
		public string key;
		public string value;

		public TutorialProgressMetaInfo() {}

		public TutorialProgressMetaInfo(
			string key,
			string value
		)
		{
			this.key = key;
			this.value = value;
		}

		public override string ToString()
		{
			var item = "TutorialProgressMetaInfo"
				+ " ( "
				+ "key: " + key
				+ ", value: " + value
				+ ")";
			return item;
		}
	}
}
