/*
 * Turns API and download failures into a dialog that does not retry the request, then forces a
 * return to the title scene once the dialog completes. Every handler except OnAPIError uses the
 * inherited dialogTaskSystem and returns the result of its DontRetry call to the caller.
 * Maintenance and ban use their own UI, which must call onOk after replacing the scene so the
 * dialog task finishes.
 */
using System;

using UnityEngine.SceneManagement;

using Elrezo;
using Elrezo.Http;
using Elrezo.Json;
using Elrezo.Concurrent;

using Belretec.Common;
using Belretec.Common.Resource;
using Belretec.Common.Client;
using Belretec.Title;
using Belretec.Operation;

namespace Belretec.Network.API {
	public class BasicAPIObserver : APIObserver<SimpleAPIErrorHandler> {

		static readonly string ErrorMessage = "エラーが発生しました。\nタイトル画面に戻ります。";

		/// <summary>
		/// Every recovery path ends here. The optional argument is passed to the title scene, so it
		/// can act on it, such as running an update.
		/// </summary>
		protected virtual void ReplaceSceneToTitle(TitleSceneArgument arg = null) {
			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ForceReplaceScene(ScenePath.Title, null, arg, null);
		}

		/// <summary>
		/// The only handler that checks for a missing dialogTaskSystem. Without one, the callback
		/// runs at once with no dialog.
		/// </summary>
		public override void OnAPIError(ErrorCode errorCode, Action callback = null) {
			if (dialogTaskSystem != null) {
		        dialogTaskSystem.DontRetryWithDialog(String.Empty, errorCode, callback);
		    } else {
		        callback.SafeCall();
			}
		}

		public override Option<Future<Response>> OnTimeOutError(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback) {
			return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.TimeOut, () => {
				// Pending dialog tasks are cleared before the scene change, which only the timeout
				// path does.
				dialogTaskSystem.ClearAllTask();
				ReplaceSceneToTitle();
			});
		}

		public override Option<Future<Response>> OnNewerClientAvailable(Response res) {
			var path = res.request.uri.ToString();
			return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.UnacceptableVersion, () => {
				// If no update is possible, the dialog closes and the current scene stays.
				if (ClientUpdater.CanUpdate()) {
					ReplaceSceneToTitle(new TitleSceneArgument(ClientUpdater.Update));
				}
			});
		}

		public override Option<Future<Response>> OnNewerResourceAvailable(Response res) {
			var path = res.request.uri.ToString();
			return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.DifferentResourceVersion, () => {
				ReplaceSceneToTitle();
			});
		}

		/// <summary>
		/// This observer never asks to skip the resource version check.
		/// </summary>
		public override bool IsSkipResourceCheck() {
			return false;
		}

		public override Option<Future<Response>> OnMaintenanceMode(Response res, string url, string message) {
			return dialogTaskSystem.DontRetryWithAnyDialog(onOk => {
				var ui = MaintenanceUI.Open(gameObject.scene, () => {
					ReplaceSceneToTitle();
					onOk.SafeCall();
				});
				// A 599 status is passed to the UI as a separate flag.
				ui.Init(url, message, res.status == 599);
			});
		}

		public override Option<Future<Response>> OnNetworkError(Response res) {
			var path = res.request.uri.ToString();
			return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () => {
				ReplaceSceneToTitle();
			});
		}

		public override Option<Future<Response>> OnServerError(Response res) {
			var path = res.request.uri.ToString();
			return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () => {
				ReplaceSceneToTitle();
			});
		}

		public override Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message) {
			// A known result code gets its own dialog. Any other code, such as one missing from
			// ErrorCode, falls back to the server message plus ErrorMessage.
			if (Enum.IsDefined(typeof(ErrorCode), resultCode)) {
				var errCode = (ErrorCode)resultCode;
				var path = res.request.uri.ToString();
				return dialogTaskSystem.DontRetryWithDialog(path, errCode, () => {
					ReplaceSceneToTitle();
				});
			} else {
				return dialogTaskSystem.DontRetryWithDialog(resultCode, message, ErrorMessage, () => {
					ReplaceSceneToTitle();
				});
			}
		}

		public override Option<Future<Response>> OnBanned(Response res) {
			return dialogTaskSystem.DontRetryWithAnyDialog(onOk => {
				AccountBannedUI.Open(gameObject.scene, () => {
					ReplaceSceneToTitle();
					onOk.SafeCall();
				});
			});
		}

		public override Option<Future<Response>> OnNetworkingFailure(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback) {
			return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () => {
				ReplaceSceneToTitle();
			});
		}

		public override void OnAssetDownloadError() {
			// The "asset" label stands in for a request path, and the returned Option is
			// discarded.
			dialogTaskSystem.DontRetryWithDialog("asset", ErrorCode.AssetDownloadError, () => {
				ReplaceSceneToTitle();
			});
		}
	}
}
