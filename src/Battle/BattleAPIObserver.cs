/*
 * Handles API failures during a battle by showing a dialog through dialogTaskSystem without
 * retrying, and in most cases by returning to the title scene once the dialog closes. Each handler
 * passes a dialog key and an ErrorCode, usually built from the request URI or path, together with
 * a close callback that performs the return. Maintenance and ban use their own UI, opened in this
 * object's scene, and call onOk only after requesting the title scene. The current scene argument
 * is read lazily to decide whether resource checks are skipped.
 */
using UnityEngine;
using System;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Http;
using Elrezo.Json;
using Belretec.Common;
using Belretec.Common.Client;
using Belretec.Network;
using Belretec.Operation;
using Belretec.Common.Enum;
using Belretec.Network.API;
using Belretec.Title;

namespace Belretec.Battle
{
    /// <summary>
    /// バトルで使用するエラー処理を定義
    /// </summary>
    /// 通信中にエラーが発生したら DialogTask を起動し、タスクの管理をする。<br />
    /// ダイアログが閉じられた時のコールバックでアプリの復帰を担っている。
    public class BattleAPIObserver : BasicAPIObserver
    {
        Option<BattleSceneArgument> sceneArgOpt;
        public Option<BattleSceneArgument> SceneArgOpt
        {
            get
            {
                // Fetched from SceneTransitionManager on first access and then cached, so a later
                // scene change is not picked up by this instance.
                if (sceneArgOpt == null)
                    sceneArgOpt = SceneTransitionManager.Instance.GetCurrentSceneArg<BattleSceneArgument>();
                return sceneArgOpt;
            }
        }

        /// <summary>
        /// エラーが発生した際に表示するメッセージ
        /// </summary>
        static readonly string ErrorMessage = "エラーが発生しました。\nタイトル画面に戻ります。";

        /// <summary>
        /// APIの失敗時に呼ばれる
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="callback">ダイアログが閉じられた時に呼ばれるコールバック</param>
        public override void OnAPIError(ErrorCode errorCode, Action callback = null)
        {
            // Without a dialog system the callback runs at once and no dialog appears. Unlike the
            // other handlers, this one never returns to the title itself.
            if (dialogTaskSystem != null)
            {
                dialogTaskSystem.DontRetryWithDialog("api", errorCode, callback);
            }
            else
            {
                callback.SafeCall();
            }
        }

        public override Option<Future<Response>> OnTimeOutError(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, System.Object bodyObject, Action<Future> callback)
        {
            // Clears every queued dialog task before leaving, so no pending dialog carries over
            // into the title scene.
            return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.TimeOut, () =>
            {
                dialogTaskSystem.ClearAllTask();
                ReplaceSceneToTitle(null);
            });
        }

        public override Option<Future<Response>> OnNewerClientAvailable(Response res)
        {
            var path = res.request.uri.ToString();
            return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.UnacceptableVersion, () =>
            {
                // The title is reloaded only when an update is possible; otherwise the dialog
                // simply closes and the battle scene stays.
                if (ClientUpdater.CanUpdate())
                {
                    // Hands ClientUpdater.Update to the title scene through its argument.
                    ReplaceSceneToTitle(new TitleSceneArgument(ClientUpdater.Update));
                }
            });
        }


        public override bool IsSkipResourceCheck()
        {
            // True unless the current scene argument is a BattleSceneArgumentSingle. A multi or
            // tutorial battle, or no argument at all, skips the check.
            return !SceneArgOpt.Map((arg) => arg is BattleSceneArgumentSingle).GetOrElse(false);
        }

        public override Option<Future<Response>> OnMaintenanceMode(Response res, string url, string message)
        {
            return dialogTaskSystem.DontRetryWithAnyDialog((onOk) =>
            {
                var maintenanceUI = MaintenanceUI.Open(gameObject.scene, () =>
                {
                    ReplaceSceneToTitle(null);
                    onOk.SafeCall();
                });
                maintenanceUI.Init(url, message, res.status == 599);
            });
        }
        public override Option<Future<Response>> OnNetworkError(Response res)
        {
            var path = res.request.uri.ToString();
            return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () =>
            {
                ReplaceSceneToTitle(null);
            });
        }

        public override Option<Future<Response>> OnServerError(Response res)
        {
            var path = res.request.uri.ToString();
            // Server errors are always shown with the BattleSessionTimeout code, whatever the
            // response contains.
            return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.BattleSessionTimeout, () => {
                ReplaceSceneToTitle(null);
            });
        }

        public override Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message)
        {
            // A resultCode that is defined in ErrorCode is shown as that code. Any other value
            // falls back to the overload that shows the raw code, the server's message and the
            // fixed ErrorMessage.
            if (System.Enum.IsDefined(typeof(ErrorCode), resultCode))
            {
                var errcode = (ErrorCode)resultCode;
                var path = res.request.uri.ToString();
                return dialogTaskSystem.DontRetryWithDialog(path, errcode, () =>
                {
                    ReplaceSceneToTitle(null);
                });
            }
            else
            {
                return dialogTaskSystem.DontRetryWithDialog(resultCode, message, ErrorMessage, () =>
                {
                    ReplaceSceneToTitle(null);
                });
            }
        }

        public override Option<Future<Response>> OnBanned(Response res)
        {
            return dialogTaskSystem.DontRetryWithAnyDialog((onOk) =>
            {
                // Returns to the title on close, the same way the maintenance dialog does.
                AccountBannedUI.Open(gameObject.scene, () =>
                {
                    ReplaceSceneToTitle(null);
                    onOk.SafeCall();
                });
            });
        }

        public override Option<Future<Response>> OnNetworkingFailure(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback)
        {
            return dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () =>
            {
                ReplaceSceneToTitle(null);
            });
        }
    }
}
