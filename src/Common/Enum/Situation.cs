using System;

namespace Belretec.Common.Enum
{
	/// <summary>
	/// Implicit members count up from the previous explicit value. For example, BattleEnemyDefeated
	/// is 112, CardActiveSkill is 117 and BattleLinePushed is 132.
	/// </summary>
	public enum Situation
	{
		Title = 1,
		BattleAttack = 111,
		BattleEnemyDefeated,
		BattleActiveSkill = 116,
		CardActiveSkill,
		BattlePassiveSkill,
		BattleSmallDamage = 121,
		BattleBigDamage,
		BattleDeath,
		BattleLinePush = 131,
		BattleLinePushed,
		BattleTurnStart = 151,
		BattleTurnEnd,
		BattleStart = 161,
		BattleBoss,
		BattleWin = 171,
		BattleLose,
		BattleDraw,
		IslandTapped = 261,
		BattleLevelUp = 302,
		CardLevelUp,
		CardRarityUp,
		CardDeckEntry = 310,
		CardBye,
		SelfIntroduction = 321,
		History,
		Ambition,
		EventAnnounce = 702,
		/// <summary>
		/// The emotions run from 801 to 812.
		/// </summary>
		EmotionAngry = 801,
		EmotionSad,
		EmotionBackChanneling,
		EmotionBlushed,
		EmotionHasty,
		EmotionSurprised,
		EmotionResponse,
		EmotionHappy,
		EmotionAfraid,
		EmotionHate,
		EmotionQuestion,
		EmotionLaugh
	}
}
