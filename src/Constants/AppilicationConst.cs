/*
 * Holds the App Store app id as a string constant.
 */
namespace Belretec.Constants
{
	public static class AppilicationConst
	{
		public const string AppleStoreAppID = "YOUR_APP_STORE_ID";
	}
}
