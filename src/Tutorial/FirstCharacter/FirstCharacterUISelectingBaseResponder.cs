/*
 * Turns horizontal drags into at most one card step per press. A press clears the lock. During a
 * drag, one movement event past the threshold steps the selection, and the lock then ignores the
 * rest of that drag. A rightward flick selects the left card and a leftward flick the right card.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Belretec.Common.UI.Input.Single;

namespace Belretec.Tutorial.FirstCharacter
{
    /// <summary>
    /// スワイプ入力取得スクリプト（タイトル画面用）
    /// </summary>
    public class FirstCharacterUISelectingBaseResponder : EventResponder
    {
        /// <summary>
        /// Compared with each drag event's delta (movement since the previous event), not the total
        /// drag distance, so a slow drag may never trigger a step.
        /// </summary>
        private const float flickThreshold = 40f;

        private bool isDragging       = false;
        protected bool isSelectedByFlick = false;

        protected override void OnPointerDown(PointerEventData eventData)
        {
            isSelectedByFlick = false;
        }

        protected override void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
        }

        protected override void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }

            if (isSelectedByFlick)
            {
                return;
            }

            bool result = false;
            if (eventData.delta.x > flickThreshold)
            {
                result = FirstCharacterUIRoot.Instance.SelectLeftCard();
            }
            else if (eventData.delta.x < -flickThreshold)
            {
                result = FirstCharacterUIRoot.Instance.SelectRightCard();
            }

            if (result)
            {
                isSelectedByFlick = true;
            }
        }

        protected override void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
        }
    }
}
