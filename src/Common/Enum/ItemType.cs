/*
 * Item codes: the tens digit of each boost, 11-14, 21-24 and 31-34, equals its same-named
 * BoostType value; experience items are 101-104, tickets 201-291, and Ration 301.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum ItemType
	{
		ExpBoost1 = 11,
		ExpBoost2,
		ExpBoost3,
		ExpBoost4,
		GoldBoost1 = 21,
		GoldBoost2,
		GoldBoost3,
		GoldBoost4,
		RationBoost1 = 31,
		RationBoost2,
		RationBoost3,
		RationBoost4,
		AddExp1 = 101,
		AddExp2,
		AddExp3,
		AddExp4,
		GachaTicketGem = 201,
		GachaTicketGem10,
		GachaTicketGold = 211,
		GachaTicketGold10,
		GachaTicketUR = 221,
		GachaTicketUR10 = 222,
		GachaTicketRoma = 281,
		GachaTicketExtra = 291,
		Ration = 301
	}
}
