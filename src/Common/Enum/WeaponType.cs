/*
 * Weapon types declared as Bow 3, Spear 2, Sword 1; Undefined is -1 and 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum WeaponType
	{
		Undefined = -1,
		Bow = 3,
		Spear = 2,
		Sword = 1
	}
}
