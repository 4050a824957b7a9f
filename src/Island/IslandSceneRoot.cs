/*
 * Drives the island scene as a state machine: StartScene clears the card cache, picks the starting
 * state from the scene argument, starts that state's coroutine on the next frame and subscribes to
 * multi-touch events. Each state is a component on one child object, keyed by an int from
 * IslandState or SceneState. LateUpdate and the swipe and pinch handlers all forward to
 * CurrentChild. While the waiting flag is set, CurrentChild returns a separate waiting state
 * instead, so per-frame work and input go to that state during a long request.
 */
using Belretec.Common;
using Belretec.Common.AssetBundleYard;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island {
	public class IslandSceneRoot : StatePatternRoot<IslandSceneRoot, IslandChildRoot>, ISceneStarter, IIslandSingletonMonoBehaviour {
		/// <summary>
		/// 何らかの長時間リクエスト待ち状態かどうか
		/// </summary>
		bool isWaiting = false;
		/// <summary>
		/// リクエスト待ち状態
		/// </summary>
		IslandWaitingState islandWaitingState = null;

		public Scene Scene {
			get {
				return gameObject.scene;
			}
		}

		public static IslandSceneRoot Instance {
			get {
				return OneSceneSingletonMonoBehaviourInstanceGetter<IslandSceneRoot>.GetInstance();
			}
		}

		public override int DefaultState {
			get {
				return (int)IslandState.NormalHome;
			}
		}

		public void StartScene() {
			ClearYard();
			// 引数からモードを切り替え
			SetModeFromArg();
			// Deferred one frame; by then StartScene has also attached the touch handlers, so the
			// child starts with input already routed to it.
			CoroutineRunner.Instance.SafeDoOnNextFrame(StartCurrentChild);
			AddEventHandlers();
		}

		private void StartCurrentChild() {
			// The loading screen is closed only in the completion callback, after the current
			// child's StartEnumerator has run to its end.
			CoroutineRunner.Instance.SafeStartCoroutine(CurrentChild.StartEnumerator(), () => {
				OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
			});
		}

		protected override void OnDestroy() {
			RemoveEventHandlers();
			base.OnDestroy();
		}

		/// <summary>
		/// Yardのキャッシュをクリア
		/// </summary>
		private void ClearYard() {
			CardYard.Instance.CleanCache();
		}

		/// <summary>
		/// 引数に合わせて、IslandModeをセット
		/// </summary>
		private void SetModeFromArg() {
			Option<IslandSceneArgument> argOption = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<IslandSceneArgument>();
			// No argument means the player's own island, starting in BeginningHome.
			if (argOption.IsEmpty) {
				ChangeState((int)IslandState.BeginningHome);
				return;
			}

			IslandSceneArgument arg = argOption.Get();
			switch (arg.mode) {
			case IslandSceneMode.Friend:
				ChangeState((int)IslandState.PeekingFriend);
				// ChangeState runs before the owner id is stored, for Friend and Siege alike.
				OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.SetOwnerUserId(arg.ownerUserId);
				break;
			case IslandSceneMode.Siege:
				ChangeState((int)IslandState.PeekingSiege);
				OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.SetOwnerUserId(arg.ownerUserId);
				break;
			default:
				ChangeState((int)IslandState.BeginningHome);
				break;
			}
		}

		private void LateUpdate() {
			// Goes through the static Instance rather than this object, so the task goes to the
			// scene singleton's current child, the waiting state included.
			Instance.CurrentChild.DoLateUpdateTask();
		}

		protected override void SetChildRoot() {
			// All state components share this one object under the root; the waiting state is
			// added here too but gets no dictionary key.
			GameObject childRootGameObject = new GameObject();
			childRootGameObject.gameObject.name = "ChildRoot";
			childRootGameObject.transform.SetParent(transform);
			// 共通実装
			childDictionary.Add((int)SceneState.Common, childRootGameObject.AddComponent<IslandChildRoot>());
			// 自分用の島のステート
			childDictionary.Add((int)IslandState.BeginningHome, childRootGameObject.AddComponent<IslandHomeBeginningState>());
			childDictionary.Add((int)IslandState.NormalHome, childRootGameObject.AddComponent<IslandHomeNormalState>());
			childDictionary.Add((int)IslandState.HoldingHome, childRootGameObject.AddComponent<IslandHomeHoldingState>());
			childDictionary.Add((int)IslandState.LiftingHome, childRootGameObject.AddComponent<IslandHomeLiftingState>());
			childDictionary.Add((int)IslandState.PlacingHome, childRootGameObject.AddComponent<IslandHomePlacingState>());
			childDictionary.Add((int)IslandState.PickingHome, childRootGameObject.AddComponent<IslandHomePickingState>());
			// 編集用の島のステート
			childDictionary.Add((int)IslandState.NormalEditing, childRootGameObject.AddComponent<IslandEditingNormalState>());
			childDictionary.Add((int)IslandState.PlacingEditing, childRootGameObject.AddComponent<IslandEditingPlacingState>());
			childDictionary.Add((int)IslandState.LiftingEditing, childRootGameObject.AddComponent<IslandEditingLiftingState>());
			childDictionary.Add((int)IslandState.TakingOutEditing, childRootGameObject.AddComponent<IslandEditingTakingOutState>());
			// 他人用の島のステート
			childDictionary.Add((int)IslandState.PeekingFriend, childRootGameObject.AddComponent<IslandPeekingFriendState>());
			childDictionary.Add((int)IslandState.PeekingSiege, childRootGameObject.AddComponent<IslandPeekingSiegeState>());
			// UI非表示
			childDictionary.Add((int)SceneState.HiddenUI, childRootGameObject.AddComponent<IslandHiddenUIState>());
			// リクエスト待ち用のやつ
			islandWaitingState = childRootGameObject.AddComponent<IslandWaitingState>();
		}

		public void SetWaitingFlag(bool flag) {
			isWaiting = flag;
		}

		public override IslandChildRoot CurrentChild {
			get {
				// While the flag is true every caller of CurrentChild, including LateUpdate and
				// both touch handlers, gets the waiting state whatever the keyed state is.
				if (isWaiting) {
					return islandWaitingState;
				}
				return base.CurrentChild;
			}
		}

		private void AddEventHandlers() {
			OneSceneSingletonMonoBehaviour<MultiTouchProcessor>.Instance.OnMultiSwipe += MultiSwipe;
			OneSceneSingletonMonoBehaviour<MultiTouchProcessor>.Instance.OnPinchSwirl += PinchSwirl;
		}

		private void RemoveEventHandlers() {
			// The processor singleton may already be gone when this root is destroyed, so
			// unsubscribing is skipped then.
			if (OneSceneSingletonMonoBehaviour<MultiTouchProcessor>.Instance != null) {
				OneSceneSingletonMonoBehaviour<MultiTouchProcessor>.Instance.OnMultiSwipe -= MultiSwipe;
				OneSceneSingletonMonoBehaviour<MultiTouchProcessor>.Instance.OnPinchSwirl -= PinchSwirl;
			}
		}

		private void MultiSwipe(SwipeSet eventSet) {
			CurrentChild.MultiSwipeMap(eventSet);
		}

		private void PinchSwirl(PinchSwirlSet eventSet) {
			CurrentChild.PinchSwirlMap(eventSet);
		}
	}
}
