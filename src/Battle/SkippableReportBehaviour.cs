/*
 * Adds screen-tap waiting and skipping to report pages: a click on the assigned trigger sets a
 * flag that the wait coroutines and IsSkipEnable consume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common;
using Belretec.Common.UI.Input.Single;

namespace Belretec.Battle
{
    public class SkippableReportBehaviour : ReportBehaviour
    {
        [SerializeField] SingleTouchEventTrigger eventTrigger;
        
        bool tapScreen;

        public override void Preload(IReportHandler handler, BattleResultController battleResultController)
        {
            base.Preload(handler, battleResultController);

            if(eventTrigger != null)
            {
                eventTrigger.PointerClick.AddListener(OnPointerClick);
            }
        }

        protected void OnPointerClick(PointerEventData eventData)
        {
            this.tapScreen = true;
        }

        /// <summary>
        /// Does not clear the flag first, so a tap made before the wait began ends it at once; the
        /// flag is cleared on exit.
        /// </summary>
        protected IEnumerator WaitForTapScreenPrecedable()
        {
            while(!this.tapScreen)
            {
                yield return null;
            }

            this.tapScreen = false;
        }

        protected IEnumerator WaitForTapScreen()
        {
            // This method is not an iterator, so the clear runs as soon as it is called, before
            // the caller starts the returned enumerator.
            this.tapScreen = false;
            return WaitForTapScreenPrecedable();
        }

        protected bool IsSkipEnable()
        {
            if(this.tapScreen)
            {
                this.tapScreen = false; //ここを先にしておかないと高速タップ時にバグる
                return true;
            }

            return false;
        }
    }
}
