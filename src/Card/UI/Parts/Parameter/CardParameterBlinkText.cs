/*
 * Cycles a text label through several strings, fading each one in, holding it, then fading it out.
 * SetBlinkText resets any running cycle, stores the strings and shows the first one. It turns
 * blinking on only when there are two or more strings. Update starts the next Blink coroutine
 * whenever none is running, and IsBlinking keeps it to one coroutine at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Parts.Parameter
{
    public class CardParameterBlinkText : MonoBehaviour
    {
        #region private const

        private const float Interval = 2.5f;
        private const float FadeIn = 0.1f;
        private const float FadeOut = 0.1f;
        /// <summary>
        /// One fade step every thirtieth of a second; a 0.1 s fade takes about three steps.
        /// </summary>
        private const float Frame = 1f / 30f;

        #endregion

        #region inspector field


        [SerializeField] private Text textField;

        #endregion

        #region field
        protected bool doBlink;
        protected string[] texts;
        protected int textState;
        protected bool IsBlinking;

        private Coroutine blinkCoroutine;
        #endregion

        #region private method

        private void Start()
        {
            if (textField == null)
            {
                textField = this.gameObject.GetComponent<Text>();
            }
        }

        private void Update()
        {
            if (!doBlink)
            {
                return;
            }
            if (IsBlinking)
            {
                return;
            }
            // SetBlinkText sets textState to -1, so the first pass shows entry 0; with three
            // strings the order is 0, 1, 2, 0.
            textState = (textState + 1) % texts.Length;
            blinkCoroutine = StartCoroutine(Blink(texts[textState]));
        }

        private IEnumerator Blink(string text)
        {
            IsBlinking = true;
            textField.text = text;
            // One cycle lasts about 0.1 s fade in, 2.5 s hold and 0.1 s fade out.
            yield return Fade(FadeIn, 0f, 1f);
            yield return new WaitForSeconds(Interval);
            yield return Fade(FadeOut, 1f, 0f);
            IsBlinking = false;
        }

        private IEnumerator Fade(float interval, float from, float to)
        {
            var cur = 0f;
            while (cur < interval)
            {
                yield return new WaitForSeconds(Frame);
                cur += Frame;
                // Mathf.Lerp clamps its factor to 0..1, so a step that overshoots the interval
                // through float rounding still ends exactly at the target alpha.
                var alpha = Mathf.Lerp(from, to, cur / interval);
                var color = textField.color;
                textField.color = new Color(color.r, color.g, color.b, alpha);
            }
        }

        private void ResetBlink()
        {
            if (blinkCoroutine != null)
            {
                // Stopping the running coroutine keeps its later fade steps from overwriting the
                // alpha that is reset below.
                StopCoroutine(blinkCoroutine);
                blinkCoroutine = null;
            }
            blinkCoroutine = null;
            IsBlinking = false;
            SetBlink(false);
            var color = textField.color;
            // Restores full alpha, so a cycle stopped mid-fade does not leave the text faded.
            textField.color = new Color(color.r, color.g, color.b, 1f);
        }
        #endregion
        #region public method

        public void SetBlink(bool doBlink)
        {
            this.doBlink = doBlink;
        }

        public void SetColor(Color color)
        {
            // Alpha is forced to 1, so the incoming color's transparency is ignored.
            textField.color = new Color(color.r, color.g, color.b, 1f);
        }

        public void SetBlinkText(params string[] args)
        {
            ResetBlink();
            texts = args;
            // A single string stays shown without blinking.
            if (texts.Length > 1)
            {
                SetBlink(true);
            }
            textState = -1;
            textField.text = texts[0];
        }
        #endregion
    }
}
