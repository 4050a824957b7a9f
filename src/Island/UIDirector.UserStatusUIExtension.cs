/*
 * Attached to the user status UI when the island scene opens its plane UI, adapting that bar to
 * the island scene. On Start it points the gold, ration and gem plus buttons at the scene's
 * current child, makes the updater refresh ration from ClientTreasure, starts building the bar and
 * subscribes to treasure changes. Each change pushes the current ration, gold and gem to the
 * builder. The subscription is dropped on destroy if ClientTreasure still exists.
 */
using Belretec.Common;
using Belretec.Common.UI.UserStatus;
using Belretec.Common.Enum;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island {
	public class UserStatusUIExtensionForIslandScene : MonoBehaviour {
		public UserStatusUI UserStatusUI { get; private set; }
		public UserStatusUIBuilder UserStatusUIBuilder {
			get {
				return this.UserStatusUI.UIBuilder;
			}
		}

		private void Start() {
			this.UserStatusUI = this.GetComponent<UserStatusUI>();
			// The scene and callback supplied by the button are ignored; this component itself is
			// passed to the shop handler.
			this.UserStatusUI.GoldPlusButton.OverwriteAction((scene, callback) => IslandSceneRoot.Instance.CurrentChild.ClickShowGoldShopButton(this));
			this.UserStatusUI.RationPlusButton.OverwriteAction((scene, callback) => IslandSceneRoot.Instance.CurrentChild.ClickShowRationShopButton(this));
			this.UserStatusUI.GemPlusButton.OverwriteAction((scene, callback) => IslandSceneRoot.Instance.CurrentChild.ClickShowGemShopButton(this));
			this.UserStatusUI.UIUpdater.OverwriteAction(
				(immediate) => {
					var ration = OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.Get(TreasureEnum.Ration);

					UserStatusUIBuilder.SetCurrentRation(ration, immediate);
				}
			);
			StartCoroutine(this.UserStatusUI.UIBuilder.Build(true));

			this.AddEventHandlers();
		}

		private void OnDestroy() {
			this.RemoveEventHandlers();
		}

		private void AddEventHandlers() {
			OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.ValueChanged += this.OnValueChanged;
		}

		private void RemoveEventHandlers() {
			if (OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance != null) {
				OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.ValueChanged -= this.OnValueChanged;
			}
		}

		private void OnValueChanged() {
			this.UpdateValues();
		}

		private void UpdateValues() {
			var ration = OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.Get(TreasureEnum.Ration);

			// Passes false for the immediate flag, whereas the updater passes on whatever flag it
			// is given.
			this.UserStatusUIBuilder.SetCurrentRation(ration, false);

			var gold = OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.Get(TreasureEnum.Gold);
			this.UserStatusUIBuilder.SetGold(gold);

			var gem = OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.Get(TreasureEnum.Gem);
			this.UserStatusUIBuilder.SetGem(gem);
		}
	}
}
