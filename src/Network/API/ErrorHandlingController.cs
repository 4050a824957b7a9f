/*
 * Unity singleton that owns one DialogTaskSystem, shares it with every registered error observer,
 * and drives it. Update calls DoNext each frame, so queued dialogs open once a scene can show
 * them, and the current task is forgotten before a scene unloads. It also keeps the active API
 * error handler on NetworkMaster in step with a stack of override observers layered over one
 * default scene observer; the most recently added override wins.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belretec.Network.API
{
    /// <summary>
    /// エラーハンドリングを管理するクラス
    /// </summary>
    public class ErrorHandlingController : IndependentSingletonMonoBehaviour<ErrorHandlingController>, IAutoCreate
    {
        /// <summary>
        /// 基底オブザーバー
        /// </summary>
        private IAPIErrorHandler defaultObserver;

        /// <summary>
        /// オブザーバーリスト
        /// </summary>
        private readonly List<IAPIErrorHandler> observerList = new List<IAPIErrorHandler>();

        /// <summary>
        /// ダイアログ表示を管理する
        /// </summary>
        protected DialogTaskSystem dialogTaskSystem = new DialogTaskSystem();

        public ErrorHandlingController()
        {
        }

        void Start()
        {
            // Subscribed here and removed in OnDestroy. The null check there covers the transition
            // manager already being gone.
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.BeforeSceneUnload += this.BeforeSceneUnload;
        }

        void OnDestroy()
        {
            if (OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.BeforeSceneUnload -= this.BeforeSceneUnload;
            }
        }

        protected virtual void Update()
        {
            if (this.dialogTaskSystem != null)
            {
                // Called every frame; DoNext opens nothing while a dialog is shown or when no
                // non-silent task is queued.
                this.dialogTaskSystem.DoNext();
            }
        }

        private void BeforeSceneUnload(object sender, SceneTransitionManager.SceneEventArgs args)
        {
            if (this.dialogTaskSystem != null)
            {
                // Only forgets the shown task. Queued tasks stay and are shown again once a scene
                // with a CanvasStack can host them.
                this.dialogTaskSystem.ClearCurrentTask();
            }
        }

        /// <summary>
        /// APIObserverを差し替える
        /// </summary>
        /// <param name="errorHandler"></param>
        protected void ReplaceErrorHandler(IAPIErrorHandler errorHandler)
        {
            NetworkMaster.Instance.APIErrorHandler = errorHandler;
        }

        /// <summary>
        /// シーンに設定されているAPIObserverを登録する。
        /// 初期起動時の1回だけ呼ぶ。
        /// </summary>
        /// <param name="observer">通信ミドルクラス</param>
        public void RegisterSceneErrorHandler<T>(T observer) where T : APIObserver, IAPIErrorHandler
        {
            // Every observer gets the same dialogTaskSystem, so dialogs from all observers are
            // queued and merged together.
            observer.Init(dialogTaskSystem);

            // A new default of exactly the same type replaces the old one, which is removed from
            // its owner; registering the same instance again keeps it.
            if (this.defaultObserver != null && this.defaultObserver != observer && this.defaultObserver.GetType().Equals(typeof(T)))
            {
                // 同じタイプのObserverが出てきたら古いやつを殺す
                (this.defaultObserver as APIObserver).RemoveFromOwner();
            }

            this.defaultObserver = observer;

            // Overrides take priority, so the default becomes active only when no override is
            // registered.
            if (this.observerList.Count == 0)
            {
                ReplaceErrorHandler(observer);
            }
        }

        /// <summary>
        /// 別のAPIObserverを上書きする
        /// </summary>
        /// <param name="observer"></param>
        public void OverrideAPIObserver<T>(T observer) where T : APIObserver, IAPIErrorHandler
        {
            observer.Init(dialogTaskSystem);
            this.observerList.Add(observer);
            this.ReplaceErrorHandler(observer);
        }

        /// <summary>
        /// 別のAPIObserverを消す
        /// </summary>
        /// <param name="observer"></param>
        public void RemoveAPIObserver<T>(T observer) where T : APIObserver, IAPIErrorHandler
        {
            if (this.observerList.Contains(observer))
            {
                this.observerList.Remove(observer);
                // The most recently added remaining override becomes active. With none left, the
                // default is restored, which is null if none was ever registered.
                if (this.observerList.Count > 0)
                {
                    this.ReplaceErrorHandler(this.observerList.Last());
                }
                else
                {
                    this.ReplaceErrorHandler(this.defaultObserver);
                }
            }
        }

        public void ClearDialogTask()
        {
            if (this.dialogTaskSystem != null)
            {
                // Drops pending dialogs without running their callbacks.
                this.dialogTaskSystem.ClearAllTask();
            }
        }
    }
}
