/*
 * Asset bundle platform folder names, the file extension, and project directory names with their
 * full paths. Each full path spells out its parent literals instead of concatenating the Dir
 * constants, so renaming a directory means editing every path that contains it.
 */
namespace Belretec.Constants
{
	public static class AssetBundlePath
	{
		public const string IOSPath = "ios";

		public const string AndroidPath = "android";

		public const string AssetBundleFileType = ".asset";

		public const string AssetsDir = "Assets";

		public const string AssetsPath = "Assets/";

		public const string AssetBundlesDir = "AssetBundles";

		public const string AssetBundlesPath = "Assets/AssetBundles/";

		public const string ResourcesDir = "Resources";

		public const string ResourcesPath = "Assets/AssetBundles/Resources/";

		/// <summary>
		/// Same location as ResourcesPath, but with the last directory named _Resources.
		/// </summary>
		public const string ResourcesPathWhenBuilding = "Assets/AssetBundles/_Resources/";

		public const string ReferencedDir = "Referenced";

		public const string ReferencedPath = "Assets/AssetBundles/Referenced/";

		public const string ScenesDir = "Scenes/";

		public const string ScenesPath = "Assets/Scenes/";
	}
}
