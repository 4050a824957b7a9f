/*
 * Opens the verification-success popup. Open fetches the popup from the given scene's canvas stack
 * by its prefab directory. Init then passes the base Init the VerifySuccess message type and the
 * OK callback, and leaves the other three arguments null.
 */
namespace Belretec.Common.HandingOver.UI {
	using System;
	using Belretec.Common.UI.UICanvas;
	using UnityEngine.SceneManagement;

	/// <summary>
	/// 引き継ぎコードの照合完了ポップアップ
	/// </summary>
	public class HandingOverVerifySuccessPopupUI : HandingOverPopupUI {

		/// <summary>
		/// ポップアップを表示する
		/// </summary>
		/// <param name="onOK">「OK」ボタン押下で呼ばれる</param>
		public static void Open (Scene scene, Action onOK) {
			var ui = CanvasStack.GetInstance (scene).OpenCanvasByDirName<HandingOverVerifySuccessPopupUI> (PrefabDir);
			ui.Init (onOK);
		}

		private void Init (Action onOK) {
			Init (HandingOverMessageType.VerifySuccess, onOK, null, null, null);
		}
	}
}
