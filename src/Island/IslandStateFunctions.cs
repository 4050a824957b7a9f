/*
 * Maps the island scene's current state to yes-or-no answers that decide which UI, effects,
 * markers and camera controls are active. Every parameterless method reads
 * IslandSceneRoot.Instance through GetCurrentState, so calls need that scene singleton in place.
 * States fall into three families, home, editing and peeking, tested by the Is methods. Each
 * Should method names the exact states that turn a feature on and returns false for every other
 * state, except ShouldShowIslandCommonUI, whose default is true.
 */
namespace Belretec.Island {
	/// <summary>
	/// IslandSceneRootの状態に対して評価を行う共通処理群
	/// </summary>
	public static class IslandStateFunctions {
		/// <summary>
		/// 現在のIslandRootのステートを取得する
		/// </summary>
		private static int GetCurrentState() {
			// Looked up on every call, so each answer reflects the state at that moment rather
			// than a cached value.
			return IslandSceneRoot.Instance.CurrentState;
		}

		/// <summary>
		/// 自分の島で平常状態かどうか
		/// </summary>
		public static bool IsHomeState() {
			return IsHomeState(GetCurrentState());
		}

		/// <summary>
		/// ある状態が「自分の島で平常状態」かどうか
		/// </summary>
		/// <param name="state">状態</param>
		public static bool IsHomeState(int state) {
			// Covers all six Home states, so a held, lifted, placed or picked tile still counts as
			// the home island; HiddenUI and Common return false.
			switch (state) {
			// 自分の島で平常状態
			case (int)IslandState.BeginningHome:
			case (int)IslandState.NormalHome:
			case (int)IslandState.HoldingHome:
			case (int)IslandState.LiftingHome:
			case (int)IslandState.PlacingHome:
			case (int)IslandState.PickingHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 編集中かどうか
		/// </summary>
		public static bool IsEditingState() {
			return IsEditingState(GetCurrentState());
		}

		/// <summary>
		/// ある状態が編集中かどうか
		/// </summary>
		/// <param name="state">状態</param>
		public static bool IsEditingState(int state) {
			switch (state) {
			// 編集が開始されている状態
			case (int)IslandState.NormalEditing:
			case (int)IslandState.LiftingEditing:
			case (int)IslandState.PlacingEditing:
			case (int)IslandState.TakingOutEditing:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 覗き中かどうか
		/// </summary>
		public static bool IsPeekingState() {
			return IsPeekingState(GetCurrentState());
		}

		/// <summary>
		/// ある状態が覗き中かどうか
		/// </summary>
		/// <param name="state">状態</param>
		public static bool IsPeekingState(int state) {
			switch (state) {
			// 覗いている状態
			case (int)IslandState.PeekingFriend:
			case (int)IslandState.PeekingSiege:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// タイル状態による選択中の表示エフェクトを切り替えるか
		/// </summary>
		public static bool ShouldEnableSelectingEffect() {
			// NormalHome and both peeking states qualify; HoldingHome and the editing states do
			// not.
			switch (GetCurrentState()) {
			case (int)IslandState.PeekingFriend:
			case (int)IslandState.PeekingSiege:
			case (int)IslandState.NormalHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// タイル操作用UIを有効にするか
		/// </summary>
		public static bool ShouldEnableTileCommandUI() {
			switch (GetCurrentState()) {
			case (int)IslandState.NormalHome:
			case (int)IslandState.HoldingHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// タイル操作用UIを有効にするか（下部にあるやつ）
		/// </summary>
		public static bool ShouldEnableTileDigestUI() {
			// Unlike ShouldEnableSelectingEffect, PeekingSiege is excluded here, so the bottom
			// tile UI appears only in NormalHome and when peeking at a friend.
			switch (GetCurrentState()) {
			case (int)IslandState.NormalHome:
			case (int)IslandState.PeekingFriend:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// マスターカメラのスワイプを有効か
		/// </summary>
		public static bool ShouldEnableMasterCameraSwipe() {
			// True only in LiftingHome, PickingHome and LiftingEditing; NormalHome and
			// NormalEditing return false.
			switch (GetCurrentState()) {
			// 移動中
			case (int)IslandState.LiftingHome:
			case (int)IslandState.PickingHome:
			case (int)IslandState.LiftingEditing:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 編集対象エフェクトビルダーを有効にするか
		/// </summary>
		public static bool ShouldEnableEditingEffectBuilder() {
			switch (GetCurrentState()) {
			// 移動中
			case (int)IslandState.LiftingEditing:
			case (int)IslandState.PlacingEditing:
			case (int)IslandState.TakingOutEditing:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 編集対象エフェクトビルダーをコピーカメラ上に出すか
		/// （にしないと本来のカメラ上で満腹度ゲージが抜けてきてしまう）
		/// </summary>
		public static bool ShouldEditingEffectBuilderBeOnCopyCameraLayer() {
			// A subset of ShouldEnableEditingEffectBuilder: PlacingEditing enables the builder but
			// leaves it on the normal camera layer.
			switch (GetCurrentState()) {
			case (int)IslandState.LiftingEditing:
			case (int)IslandState.TakingOutEditing:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 摘まみ用エフェクトビルダーを有効にするか
		/// </summary>
		public static bool ShouldEnableHoldingEffectBuilder() {
			// HoldingHome only; the moving builder covers LiftingHome and PlacingHome instead.
			switch (GetCurrentState()) {
			case (int)IslandState.HoldingHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 移動用エフェクトビルダーを有効にするか
		/// </summary>
		public static bool ShouldEnableMovingEffectBuilder() {
			switch (GetCurrentState()) {
			case (int)IslandState.LiftingHome:
			case (int)IslandState.PlacingHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 設置可能・不可能用マーカー（緑・赤）を有効にするか
		/// </summary>
		public static bool ShouldEnablePlacableMarker() {
			// True in the home lifting and placing states and in all four editing states,
			// NormalEditing included.
			switch (GetCurrentState()) {
			case (int)IslandState.LiftingHome:
			case (int)IslandState.PlacingHome:
			case (int)IslandState.NormalEditing:
			case (int)IslandState.LiftingEditing:
			case (int)IslandState.PlacingEditing:
			case (int)IslandState.TakingOutEditing:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// イベントやスペシャルタイルを確認するか
		/// </summary>
		public static bool ShouldCheckIslandAPIs() {
			switch (GetCurrentState()) {
			case (int)IslandState.NormalHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// ストックパイル用UIを表示するか
		/// </summary>
		public static bool ShouldEnableStockpile() {
			// LiftingHome and PlacingHome are left out, so the stockpile UI is off while a tile is
			// being moved at home.
			switch (GetCurrentState()) {
			case (int)IslandState.BeginningHome:
			case (int)IslandState.NormalHome:
			case (int)IslandState.HoldingHome:
			case (int)IslandState.PickingHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 島用の共通部を表示するかどうか
		/// </summary>
		/// <param name="state">状態</param>
		public static bool ShouldShowIslandCommonUI(int state) {
			// Judges the state passed in rather than the current one; anything not listed, such as
			// PeekingSiege or any editing state, shows the common UI.
			switch (state) {
			case (int)IslandState.PeekingFriend:
			case (int)SceneState.HiddenUI:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// 編集用のボタンの点灯状態を更新するか
		/// </summary>
		public static bool ShouldUpdateIslandButtonOnEditingState() {
			// Matches the same four states as IsEditingState(int).
			switch (GetCurrentState()) {
			case (int)IslandState.NormalEditing:
			case (int)IslandState.LiftingEditing:
			case (int)IslandState.PlacingEditing:
			case (int)IslandState.TakingOutEditing:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 移動先指定用UIを有効にするかどうか
		/// </summary>
		public static bool ShouldEnableMovingTileUI() {
			switch (GetCurrentState()) {
			case (int)IslandState.PlacingHome:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// マリオネットを呼び出して移動・満腹度回復できる状態かどうか
		/// </summary>
		public static bool CanMarionetteEnter() {
			// True in eight states, the six home ones and the two peeking ones; for example
			// NormalEditing and HiddenUI give false.
			return IsHomeState() || IsPeekingState();
		}
	}
}
