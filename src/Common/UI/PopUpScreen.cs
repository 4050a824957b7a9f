/*
 * Base for modal pop-ups on the camera pop-up layer of a scene's canvas stack. The static helpers
 * open the prefab by folder and run Init once the screen is open. Coming to the front plays the
 * open animation, and going behind plays the close animation.
 */
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine.SceneManagement;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Common.UI {
	public abstract class PopUpScreen : AnimationUICanvasBehaviour {
		protected PopUpScreen() {
		}

		/// <summary>
		/// Returns null when the scene is invalid or not loaded, or when it has no canvas stack.
		/// </summary>
		protected static T ShowModalScreen<T>(string dir, Scene scene) where T : PopUpScreen {
			T popUpScreen = null;

			if(!scene.IsValid() || !scene.isLoaded) {
				return null;
			}

			CanvasStack canvasStack = CanvasStack.GetInstance(scene);

			if (canvasStack != null) {
				popUpScreen = canvasStack.OpenCanvasByDirName<T>(dir);
				popUpScreen.Init();
			}

			return popUpScreen;
		}

		/// <summary>
		/// Opens a pop-up whose prefab is in the common UI folder.
		/// </summary>
		protected static T ShowCommonModalScreen<T>(Scene scene) where T : PopUpScreen {
			return ShowModalScreen<T>("Common/UI", scene);
		}

		virtual public void Init() {
		}

		public override void OnCanvasInfront() {
			PopUpAnimation (true, null);
		}

		public override void OnCanvasBehind() {
			CloseAnimation (true, null);
		}

		/// <summary>
		/// The system back button hides the pop-up with no callback; the result is false.
		/// </summary>
		public override bool OnSystemBackWhenOpening() {
			Hide(null);

			return false;
		}

		public override bool IsModal {
			get {
				return true;
			}
		}

		public override CanvasStackMode Mode {
			get {
				return CanvasStackMode.CameraModePopup;
			}
		}
	}
}
