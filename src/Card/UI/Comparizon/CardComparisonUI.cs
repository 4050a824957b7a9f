/*
 * Modal prefab canvas for the comparison confirmation. Open loads it from "Card/UI/" on the
 * scene's canvas stack and calls Init, which stores the caller's callbacks, hands its own OK and
 * Cancel to the root and shows the canvas. Each button hides the canvas and then runs the matching
 * stored callback.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.UI.Comparizon
{
    public class CardComparisonUI : AnimationUICanvasBehaviour
    {
        /// <summary>
        /// UIルート
        /// </summary>
        [SerializeField] private CardComparisonRoot root = null;

        /// <summary>
        /// OKボタンのアクション
        /// </summary>
        private Action okAction = null;

        /// <summary>
        /// キャンセルボタンのアクション
        /// </summary>
        private Action cancelAction = null;

        public override bool IsPrefab => true;

        public override bool IsModal => true;

        public static void Open(ComparizonType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, Scene scene, Action onOK = null, Action onCancel = null)
        {
            var canvas = CanvasStack.GetInstance(scene).OpenCanvasByDirName<CardComparisonUI>("Card/UI/");

            canvas.Init(type, oldTarget, newTarget, onOK, onCancel);
        }

        public void Init(ComparizonType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, Action onOK = null, Action onCancel = null)
        {
            okAction = onOK;
            cancelAction = onCancel;

            // The root gets OK and Cancel rather than the caller's actions, so the canvas hides
            // before those actions run.
            root.Init(type, oldTarget, newTarget, OK, Cancel);
            Show(null);
        }

        private void OK()
        {
            // The stored action runs in Hide's completion callback; a null action is skipped
            // through SafeCall.
            Hide(() =>
            {
                okAction.SafeCall();
            });
        }

        private void Cancel()
        {
            Hide(() =>
            {
                cancelAction.SafeCall();
            });
        }

        /// <summary>
        /// Returns false without asking the base class while not logged in; otherwise the base
        /// class decides.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            if (!NetworkMaster.Instance.IsLogin)
            {
                return false;
            }

            return base.OnSystemBackWhenOpening();
        }
    }
}
