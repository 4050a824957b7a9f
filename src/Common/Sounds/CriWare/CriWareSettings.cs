/*
 * Names and values the CriWare sound code reads: two time-control names, release and attack rates
 * from 0 to 1, two block integers, and the master output bus name.
 */
namespace Belretec.Common.Sounds.CriWare
{
	public static class CriWareSettings
	{
		public const string ReleaseTimeControl = "ReleaseTimeControl";

		public const string AttackTimeContol = "AttackTimeControl";

		public const float DefaultReleaseRate = 1f;

		public const float DefaultAttackRate = 1f;

		public const float NoReleaseRate = 0f;

		public const float NoAttackRate = 0f;

		public const float LongReleaseRate = 1f;

		public const float LongAttackRate = 1f;

		public const int BattleDangerBlock = 3;

		public const int NotBlockSequence = -1;

		public const string MasterOutDSPBusName = "MasterOut";
	}
}
