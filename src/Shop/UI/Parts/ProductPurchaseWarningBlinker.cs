/*
 * Alternates two overlaid CanvasGroups, normal and warning, while both a message and a warning are
 * to be shown, and shows them steadily otherwise. The two setters choose between StartBlink and
 * Reset. StartBlink only arms the Start state, and Update launches one Blink cycle per Start. Each
 * cycle waits Interval seconds, fades one group out and the other in, then returns to Start, so
 * Update begins the next cycle with the roles swapped.
 */
using System.Collections;
using UnityEngine;

namespace Belretec.Shop.UI.Parts
{
    public class ProductPurchaseWarningBlinker : MonoBehaviour
    {
        /// <summary>
        /// Seconds a group stays fully visible before a swap; the fades take FadeOut and FadeIn
        /// seconds.
        /// </summary>
        private const float Interval = 3.0f;
        private const float FadeIn = 0.1f;
        private const float FadeOut = 0.1f;
        /// <summary>
        /// Fade step of one thirtieth of a second.
        /// </summary>
        private const float Frame = 1.0f / 30.0f;
        /// <summary>
        /// Stop means no blinking, Start means a cycle is due on the next Update, and Playing means
        /// a Blink coroutine is running.
        /// </summary>
        private enum BlinkState { Stop, Start, Playing }

        [SerializeField] private CanvasGroup normal;
        [SerializeField] private CanvasGroup warning;

        private Coroutine blinkCoroutine;
        private bool showMessage;
        private bool showWarning;
        private BlinkState blinkState = BlinkState.Stop;
        /// <summary>
        /// Toggled at the start of each cycle. After a toggle to false the cycle hides normal and
        /// shows warning; after a toggle to true it hides warning and shows normal.
        /// </summary>
        private bool isBlinkerShowWarning;

        /// <summary>ブリンクを動かすかどうかを取得する。</summary>
        private bool IsPlaying { get { return blinkState != BlinkState.Stop; } }

        /// <summary>
        /// メッセージを表示するかどうかを設定する。
        /// </summary>
        public void SetShowMessage(bool show = true)
        {
            this.showMessage = show;
            // Blinking needs both flags; clearing either one returns both groups to steady alpha.
            if (this.showMessage && this.showWarning)
            {
                this.StartBlink();
            }
            else
            {
                this.Reset();
            }
        }
        /// <summary>
        /// 警告を表示するかどうかを設定する。
        /// </summary>
        public void SetShowWarning(bool show = true)
        {
            this.showWarning = show;
            if (this.showMessage && this.showWarning)
            {
                this.StartBlink();
            }
            else
            {
                this.Reset();
            }
        }

        private void Reset()
        {
            // Stops the running cycle, then sets each group to full or zero alpha from its own
            // flag; for example, message on and warning off gives normal 1 and warning 0.
            if (blinkCoroutine != null)
            {
                this.StopCoroutine(blinkCoroutine);
            }
            normal.alpha = (!showMessage ? 0.0f : 1.0f);
            warning.alpha = (!showWarning ? 0.0f : 1.0f);
            blinkState = BlinkState.Stop;
        }
        private void StartBlink()
        {
            // If already blinking, the current cycle keeps running.
            if (IsPlaying)
            {
                return;
            }

            blinkState = BlinkState.Start;
            // Starts with normal visible, so Update's first toggle makes the first cycle fade
            // normal out and warning in.
            isBlinkerShowWarning = true;
            normal.alpha = 1.0f;
            warning.alpha = 0.0f;
        }

        /// <summary>
        /// 更新処理。
        /// </summary>
        private void Update()
        {
            // Only the Start state launches a cycle, so at most one Blink runs at a time.
            if (blinkState != BlinkState.Start) { return; }

            isBlinkerShowWarning = !isBlinkerShowWarning;
            var hide = !isBlinkerShowWarning ? normal : warning;
            var show = isBlinkerShowWarning ? normal : warning;
            this.blinkCoroutine = StartCoroutine(Blink(hide, show));
        }

        private IEnumerator Blink(CanvasGroup hide, CanvasGroup show)
        {
            // Playing keeps Update from launching another cycle until both fades finish.
            this.blinkState = BlinkState.Playing;
            yield return new WaitForSeconds(Interval);
            yield return StartCoroutine(this.Fade(hide, FadeOut, 1.0f, 0.0f));
            yield return StartCoroutine(this.Fade(show, FadeIn, 0.0f, 1.0f));
            this.blinkState = BlinkState.Start;
        }

        private IEnumerator Fade(CanvasGroup cg, float interval, float from, float to)
        {
            // Alpha advances in Frame-sized steps, so a 0.1 s fade takes about three steps of
            // 1/30; Lerp clamps the ratio at 1 if floating point adds a step.
            var cur = 0.0f;
            while (cur < interval)
            {
                yield return new WaitForSeconds(Frame);

                cur += Frame;
                cg.alpha = Mathf.Lerp(from, to, cur / interval);
            }
        }
    }
}
