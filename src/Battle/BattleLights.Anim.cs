using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
    public partial class BattleLights
    {
        /// <summary>
        /// Moves the highlighted objects (the top of the stack) to the highlight layer and turns
        /// from the main light to the skill highlight light. The lights change at once, so
        /// callback runs at once.
        /// </summary>
        public void SkillHighlightStartAnim(Action callback)
        {
            if (stack.Count > 0)
                SetSkillHighlightLayer(stack.Peek());
            SetLights(true);
            callback?.Invoke();
        }

        /// <summary>
        /// Turns the lights back and returns the highlighted objects to the default layer.
        /// </summary>
        public void SkillHighlightEndAnim(Action callback)
        {
            SetLights(false);
            if (stack.Count > 0)
                SetDefaultLayer(stack.Peek());
            callback?.Invoke();
        }

        private void SetLights(bool highlight)
        {
            if (mainLight != null)
                mainLight.enabled = !highlight;
            if (skillHighlightLight != null)
                skillHighlightLight.enabled = highlight;
        }
    }
}
