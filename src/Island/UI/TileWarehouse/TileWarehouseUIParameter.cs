/*
 * Describes how the plane UI system opens the tile warehouse screen. It gives the prefab path, the
 * title image and a fixed subtitle, and asks for a modal panel with no user status UI.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UserStatus;
using Belretec.Home;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseUIParameter : PlaneUIParameter {
		public override bool ShowsUserStatusUI {
			get {
				return false;
			}
		}

		protected override string UIPath {
			get {
				return "Prefabs/Island/UI/TileWarehouseUI";
			}
		}

		public override string TitleImagePath {
			get {
				return "Common/TitleBar/TileWarehouse";
			}
		}

		public override string SubTitleString {
			get {
				return "操作を選択してください";
			}
		}

		public override bool ShowsModalPanel {
			get {
				return true;
			}
		}

		public override bool IsGrayScaleHomeButton {
			get {
				// The home button is grayed whenever the island is not in its home state.
				return !IslandStateFunctions.IsHomeState();
			}
		}
	}
}
