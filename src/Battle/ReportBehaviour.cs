/*
 * Base behaviour for one modal page of the battle result report. Init stores the handler's
 * OnGoingNext callback and the controller, and Preload calls it so subclasses can extend the
 * setup. Show either skips straight to that callback when IsNoReport is set, or waits for
 * IsPreloadFinished when a subclass requires it, then makes the canvas visible and clickable and
 * calls the Begin hook. Subclasses can pause with WaitForTapOk until OnTapOk is called, and Hide
 * reverses the visibility changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Common;

namespace Belretec.Battle
{
    public class ReportBehaviour : UICanvasBehaviour, IReportBehaviour
    {

        [SerializeField] BattleResultController battleResultController;
        public BattleResultController BattleResultController => battleResultController;
        /// <summary>
        /// Goes through the controller, so it needs Init or a serialized controller first.
        /// </summary>
        public Singletons Singletons => battleResultController.Singletons;

        [SerializeField] protected CanvasGroup canvasGroup;
        [SerializeField] protected BaseRaycaster raycaster;

        protected Action<IReportBehaviour> onGoingNext;
        
        protected bool IsNoReport { get; set; }

        bool tapOk;
        protected void OnGoingNext() => this.onGoingNext?.Invoke(this);
        
        public override bool IsModal => true;

        public virtual bool IsNeedWaitPreload => false;
        public bool IsPreloadFinished { get; set; }

        public void Init(IReportHandler handler, BattleResultController battleResultController)
        {
            this.onGoingNext = handler.OnGoingNext;
            this.battleResultController = battleResultController;
        }

        public virtual void Preload(IReportHandler handler, BattleResultController battleResultController)
        {
            Init(handler, battleResultController);
        }

        public void OnTapOk()
        {
            this.tapOk = true;
        }

        /// <summary>
        /// Clears the flag first so a tap made before the wait does not count, and again afterwards
        /// so the next wait starts fresh.
        /// </summary>
        protected IEnumerator WaitForTapOk()
        {
            this.tapOk = false;
            while(!this.tapOk)
            {
                yield return null;
            }

            this.tapOk = false;
        }

        public void Show()
        {
            if(IsNoReport)
            {
                OnGoingNext();
                return;
            }
            
            if(IsNeedWaitPreload)
            {
                // Polls IsPreloadFinished once a frame, and the page stays hidden until it turns
                // true.
                StartCoroutine(WaitForPreload(ShowAndBeginReport));
            }
            else
            {
                ShowAndBeginReport();
            }
        }

        IEnumerator WaitForPreload(Action callback)
        {
            while(!IsPreloadFinished)
            {
                yield return null;
            }

            callback.SafeCall();
        }

        void ShowAndBeginReport()
        {
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            raycaster.enabled = true;

            Begin();
        }

        public virtual void Begin() { }

        public void Hide()
        {
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            raycaster.enabled = false;
        }

        public void Destroy()
        {
            this.RemoveFromOwner();
        }

        public override bool OnSystemBack() {
            return false;
        }
    }
}
