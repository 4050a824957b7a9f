/*
 * Battle tuning constants: rate bounds and bases, penalty counts, wait and poll timings, field and
 * deck sizes, kill counts, history and formation defaults, present-box messages and test ids. The
 * suffixes Second, MilliSecond and Min give each timing's unit.
 */
namespace Belretec.Constants
{
	public static class BattleConst
	{
		public const int MinRate = 0;

		public const int MaxRate = 30;

		public const int KillCountForWin = 3;

		public const int MaxRateDiff = 8;

		public const int ModBaseRate = 100000;

		public const int BeginnerBase = 5;

		public const int NormalBase = 0;

		/// <summary>
		/// Mirrors BeginnerBase, -5 against 5, with NormalBase 0 between them.
		/// </summary>
		public const int PenaltyBase = -5;

		public const long PenaltyTimeOutCount = 100L;

		public const long PenaltyConflictCount = 10L;

		public const int MarginSecond = 10;

		public const int PairingWaitSecond = 40;

		public const int AcceptWaitSecond = 5;

		public const int EventWaitSecond = 30;

		public const int GetEventMarginSecond = 10;

		public const int JoinWaitSecond = 240;

		/// <summary>
		/// 1000 ms is one second, so JoinWaitSecond 240 spans 240 polls at this interval.
		/// </summary>
		public const int PollIntervalMilliSecond = 1000;

		public const int ExcludeIntervalMin = 1;

		public const int ArbitratorUserId = -1;

		public const int DeckLength = 5;

		public const int FieldWidth = 6;

		public const int FieldHeight = 8;

		public const int GetMaxHistory = 10;

		public const int DefaultFormationId = 1;

		public const int KillCountInDraw = 2;

		/// <summary>
		/// Japanese present-box body text for cards from battle rewards that could not be kept.
		/// </summary>
		public const string presentBoxCardBodyMessage = "戦闘報酬で所持しきれなかった武将です";

		public const string presentBoxTileBodyMessage = "戦闘報酬で所持しきれなかった島です";

		public const long TestStageId = 0L;

		public const long TestStatusId = 0L;

		public const int DefaultTurnTime = 15;

		public const string FormationCanvasPrefabDir = "Battle/Formation/Canvas/";
	}
}
