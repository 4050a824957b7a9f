/*
 * Scenario kinds at spaced codes from Tutorial 10 to Summon 300, grouped by tens.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum ScenarioType
	{
		Tutorial = 10,
		StartArea = 31,
		ClearArea,
		Quest = 100,
		CardTalk = 200,
		GoodMorning = 210,
		GreetingStart,
		Christmas = 220,
		Valentine,
		NewYear,
		Summon = 300
	}
}
