/*
 * Pooled floating text for numbers shown over the field. ShowFloatingText takes an instance from
 * the scene's cached pool, places it and starts its animation with a font and a heal flag. When
 * the animation fires its event, the caller's callback runs and then the instance goes back to the
 * pool.
 */
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class FloatingText : MonoBehaviour
    {
        #region Private Constants

        private const string AnimationStartParameterName = "start";
        private const string AnimationHealParameterName = "isHeal";

        #endregion
        #region Public Enums

        public enum FloatingTextColor
        {
            Green,
            Red
        }

        #endregion

        #region Public Fields

        public Font greenFont;
        public Font redFont;
        public Text text;
        public AnimatorHelper animator;

        #endregion

        #region Private Fields

        /// <summary>
        /// Maps each color to its font. It is built in Awake, so Show can only be used after the
        /// instance has been activated once.
        /// </summary>
        private Dictionary<FloatingTextColor, Font> fontDict;

        #endregion

        #region Private Methods

        private void Awake()
        {
            if (this.fontDict == null)
            {
                this.fontDict = new Dictionary<FloatingTextColor, Font>
                {
                    {FloatingTextColor.Green, greenFont},
                    {FloatingTextColor.Red, redFont},
                };
            }
        }

        #endregion

        #region Public Methods

        public static FloatingText ShowFloatingText(Vector3 position, string text, FloatingTextColor color, System.Action callback, bool isHeal)
        {
            var ft = OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.floatingText.Get();

            // Activating before Show makes Awake build the font map before Show reads it.
            ft.gameObject.SetActive(true);
            ft.transform.position = position;
            ft.transform.localRotation = Quaternion.identity;

            ft.Show(text, color, () => {
                // The caller's callback runs before the release, and a null callback would throw,
                // leaving the instance outside the pool.
                callback();
                OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.floatingText.Release(ft);
            }, isHeal);

            return ft;
        }

        public void Show(string text, FloatingTextColor color, System.Action callback, bool isHeal)
        {
            this.text.text = text;
            // Only Green and Red are in the map, and the lookup throws for any other color.
            this.text.font = fontDict[color];
            // The listener is registered before the trigger fires, so an event raised by the
            // started animation is not missed.
            this.animator.AddAnimationEventOneTimeListener(callback);
            this.animator.animator.SetBool(AnimationHealParameterName, isHeal);
            this.animator.animator.SetTrigger(AnimationStartParameterName);
        }

        #endregion
    }
}
