/*
 * Switches the battle camera between an interactive view and an effect-only view by firing
 * animator triggers, and returns the resulting AnimationBlock to the caller.
 */
using UnityEngine;
using Belretec.Common;

namespace Belretec.Battle
{
    public class BattleCamera : MonoBehaviour
    {
        private const string Interactable = "Interactable";
        private const string OnlyEffect = "OnlyEffect";
        public AnimatorHelper animator;

        public AnimationBlockLibrary.AnimationBlock SwitchToInteractable()
        {
            return animator.PlayAnimationWithTrigger(Interactable);
        }

        public AnimationBlockLibrary.AnimationBlock SwitchToEffect()
        {
            return animator.PlayAnimationWithTrigger(OnlyEffect);
        }

    }
}
