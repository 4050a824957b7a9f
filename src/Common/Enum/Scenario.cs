/*
 * Scenario ids: Undefined -1, Test 0, then tutorial scenes from 100 to 142, with battle win and
 * lose at 131 and 132.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum Scenario
	{
		Undefined = -1,
		Test,
		TutorialOpening = 100,
		TutorialName,
		TutorialAwaking = 110,
		TutorialSummon = 120,
		TutorialBattle = 130,
		TutorialBattleWin,
		TutorialBattleLose,
		TutorialComposition = 140,
		TutorialEvolution = 141,
		TutorialEvolutionResult = 142
	}
}
