using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
    public partial class BattleLights
    {
        /// <summary>
        /// Moves the highlighted objects (the top of the stack) to the highlight layer and turns
        /// the lights to the highlight state. The lights change at once, so callback runs at once.
        /// </summary>
        public void SkillHighlightStartAnim(Action callback)
        {
            if (stack.Count > 0)
                SetSkillHighlightLayer(stack.Peek());
            if (animator != null && animator.animator != null)
                animator.animator.Play(SkillHighlightAnimHash);
            callback?.Invoke();
        }

        /// <summary>
        /// Turns the lights back and returns the highlighted objects to the default layer.
        /// </summary>
        public void SkillHighlightEndAnim(Action callback)
        {
            if (animator != null && animator.animator != null)
                animator.animator.Play(EmptyAnimHash);
            if (stack.Count > 0)
                SetDefaultLayer(stack.Peek());
            callback?.Invoke();
        }
    }
}
