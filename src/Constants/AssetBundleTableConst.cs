/*
 * Names of the preload, tutorial and base asset bundle model tables, and of the bundle path field.
 */
namespace Belretec.Constants
{
	public static class AssetBundleTableConst
	{
		public const string Preload = "PreloadAssetBundleModel";

		public const string Tutorial = "TutorialAssetBundleModel";

		public const string ModelTableName = "AssetBundleModel";

		public const string BundlePathField = "bundlePath";
	}
}
