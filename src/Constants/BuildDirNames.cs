/*
 * Build directory names: debug and release, one per platform, a source and destination pair for
 * switching assets, and a deactivation folder.
 */
namespace Belretec.Constants
{
	public static class BuildDirNames
	{
		public const string DebugDir = "Debug";

		public const string ReleaseDir = "Release";

		public const string IOSDir = "iOS";

		public const string AndroidDir = "Android";

		public const string SwitchDestDir = "Assets";

		public const string SwitchSourceDir = "Assets.in";

		public const string DeactivateDestDir = "DeactivateResources";
	}
}
