/*
 * Handles the API layer's failure callbacks during launch preparation by passing each one to
 * dialogTaskSystem and returning the option it gives back. Maintenance responses open
 * MaintenanceUI with the continuation that RetryWithAnyDialog supplies. Network, server and
 * bad-request errors all go to RetryWithDialog with the same NetworkError code. An asset download
 * error is not retried and ends in a reload of the active scene. The resource check is reported as
 * skipped.
 */
using System;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Operation;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Http;
using Elrezo.Json;

using UnityEngine;

namespace Belretec.MatchMaking
{
    public class LaunchPreparationAPIObserver : InstantBasicAPIObserver
    {
        public override bool IsSkipResourceCheck()
        {
            return true;
        }

        public override Option<Future<Response>> OnMaintenanceMode(Response res, string url, string message)
        {
            // The lambda receives the onOk continuation from RetryWithAnyDialog, and MaintenanceUI
            // is given it, so the dialog system decides the retry when the maintenance screen
            // finishes. The third Init argument is true only when the status equals 599.
            return dialogTaskSystem.RetryWithAnyDialog(res.request, onOk =>
            {
                var ui = MaintenanceUI.Open(gameObject.scene, onOk);
                ui.Init(url, message, res.status == 599);
            });
        }

        public override Option<Future<Response>> OnNetworkError(Response res)
        {
            return dialogTaskSystem.RetryWithDialog(ErrorCode.NetworkError, res.request);
        }

        public override Option<Future<Response>> OnServerError(Response res)
        {
            return dialogTaskSystem.RetryWithDialog(ErrorCode.NetworkError, res.request);
        }

        public override Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message)
        {
            return dialogTaskSystem.RetryWithDialog(ErrorCode.NetworkError, res.request);
        }

        public override Option<Future<Response>> OnNetworkingFailure(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback)
        {
            return dialogTaskSystem.RetryWithDialog(client, jsonizer, method, path, bodyObject, callback);
        }

        public override void OnAssetDownloadError()
        {
            dialogTaskSystem.DontRetryWithDialog("asset", ErrorCode.AssetDownloadError,
                () =>
                {
                    Common.OneSceneSingletonMonoBehaviour<Common.SceneTransitionManager>.Instance.ForceReloadActiveScene();
                });
        }
    }
}
