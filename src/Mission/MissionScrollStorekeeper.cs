/*
 * Storekeeper for the mission scroll; it uses the base auto-move view and item types unchanged.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Mission
{
	public class MissionScrollStorekeeper : AutoMoveScrollStorekeeper<AutoMoveScrollView, AutoMoveScrollItem>
	{
	}
}
