/*
 * Records that the island hit a network or server-sync error. Unless the caller says the error is
 * already being handled, it also opens a dialog whose button replaces the scene with the title
 * scene. HasError only ever becomes true here, and IslandAPI stops its integrity checks once it is
 * set.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Constants;
using System;
using UnityEngine;

namespace Belretec.Island
{
    public class IslandError : IslandSingletonMonoBehaviour<IslandError>
    {
        public bool HasError { get; protected set; } = false;

        /// <summary>
        /// One shared button action for both dialogs.
        /// </summary>
        private static Action onClickLButtonCommon = () => SceneTransitionManager.Instance.ForceReplaceScene(ScenePath.Title);

        public void NetworkError(bool isAlreadyErrorHandling = false)
        {
            HasError = true;

            if (isAlreadyErrorHandling)
            {
                return;
            }

            CommonDialog.OpenDialogL(
                "ネットワークエラーが発生しました。\nタイトルに戻ります。",
                gameObject.scene,
                onClickLButtonCommon
            );
        }

        public void FatalDataError(bool isAlreadyErrorHandling = false)
        {
            HasError = true;

            if (isAlreadyErrorHandling)
            {
                return;
            }

            CommonDialog.OpenDialogL(
                "サーバー同期エラーが発生しました。\nタイトルに戻ります。",
                gameObject.scene,
                onClickLButtonCommon
            );
        }
    }
}
