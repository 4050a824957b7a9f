/*
 * Keeps the island scene's base plane UI in step with the island state. After start it maps the
 * current state to a screen and opens the plane parent UI with it, adding the island user status
 * extension to the status UI that is created. Each later state change opens the screen for the new
 * state. Home, editing and friend-peeking states have their own screens, and any other state maps
 * to the hidden screen.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UserStatus;
using Belretec.Home;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Island {
	public class UIDirector : IslandDirector<UIDirector> {
		private const PlaneUIName DefaultUIName = PlaneUIName.IslandHome;

		private PlaneUIName currentBaseUIName = PlaneUIName.IslandHome;

		protected override IEnumerator DoLateStart() {
			this.currentBaseUIName = this.GetUIName(IslandSceneRoot.Instance.CurrentState);
			PlaneParentUIRoot.OpenPlaneParentUIExceptForHomeScene(
				PlaneUIDecider.SimpleDecider(this.currentBaseUIName, null),
				this.gameObject.scene,
				(uis) => uis.UserStatusUI.gameObject.AddComponent<UserStatusUIExtensionForIslandScene>()
			);
			yield return null;
		}

		protected override void DoUpdateWhenStarted() {
		}

		protected override void DoOnDestroy() {
		}

		protected override void AddEventHandlers() {
			IslandSceneRoot.Instance.StateChanging += this.OnStateChanging;
		}

		protected override void RemoveEventHandlers() {
			if (IslandSceneRoot.Instance != null) {
				IslandSceneRoot.Instance.StateChanging -= this.OnStateChanging;
			}
		}

		/// <summary>
		/// Only the new state is used; the current one is ignored.
		/// </summary>
		private void OnStateChanging(int currentState, int newState) {
			this.OpenUI(this.GetUIName(newState));
		}

		private PlaneUIName GetUIName(int state) {
			// The checks run in order, so a state that counts as both home and editing gets the
			// home screen.
			if (IslandStateFunctions.IsHomeState(state)) {
				return PlaneUIName.IslandHome;
			} else if (IslandStateFunctions.IsEditingState(state)) {
				return PlaneUIName.IslandEditing;
			} else if (state == IslandState.PeekingFriend) {
				return PlaneUIName.IslandFriend;
			} else {
				return PlaneUIName.IslandHidden;
			}
		}

		/// <summary>
		/// The same screen is never reopened. currentBaseUIName is set to the starting screen in
		/// DoLateStart.
		/// </summary>
		private void OpenUI(PlaneUIName uiName) {
			if (this.currentBaseUIName == uiName) {
				return;
			}

			this.currentBaseUIName = uiName;

			SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene)
				.OpenUI(uiName, null);
		}
	}
}
