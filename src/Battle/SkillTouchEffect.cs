/*
 * Drives a skill's touch effect animator through its color, show, reset and touch parameters. It
 * tracks whether the effect has been touched and which color was last set. Reset rearms the
 * effect; SetTouch marks the touch and can call back when the color's touch state is left.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
    public class SkillTouchEffect : MonoBehaviour
    {
        public AnimatorHelper effectAnimator;

        /// <summary>
        /// Parameter hashes are computed once and shared by all instances.
        /// </summary>
        private static readonly int ColorId = Animator.StringToHash("Color");
        private static readonly int TouchId = Animator.StringToHash("Touch");
        private static readonly int ResetId = Animator.StringToHash("Reset");
        private static readonly int ShowTouchId = Animator.StringToHash("ShowTouch");

        private bool touched = false;
        public bool Touched => touched;
        public bool activeSelf => effectAnimator.animator.gameObject.activeSelf;

        /// <summary>
        /// Stays -1 until SetColor is called. Reset writes it back into the animator, so the color
        /// is kept across resets.
        /// </summary>
        private int currentColor = -1;

        public void SetActive(bool active)
        {
            this.effectAnimator.animator.gameObject.SetActive(active);
        }

        public void Reset(bool isEnemy)
        {
            // ShowTouch is 0 for the enemy and 1 for the player.
            this.effectAnimator.animator.SetInteger(ShowTouchId, isEnemy ? 0 : 1);
            this.effectAnimator.animator.SetBool(ResetId, true);
            this.effectAnimator.animator.SetBool(TouchId, false);
            this.touched = false;
            this.effectAnimator.animator.SetInteger(ColorId, this.currentColor);
        }

        public void SetColor(int color)
        {
            this.effectAnimator.animator.SetInteger(ColorId, color);
            this.currentColor = color;
        }

        /// <summary>
        /// Builds the state name from the UnitColor name of the current color: Red gives
        /// "SkillReadyGoRed". Before SetColor, -1 gives the name with the number instead.
        /// </summary>
        private string TouchEffectStateName 
        {
            get
            {
                var color = ((UnitColor)this.currentColor).ToString();
                var stateName = "SkillReadyGo{0}".Fmt(color);
                return stateName;
            }
        }

        public void SetTouch(System.Action callback)
        {
            this.touched = true;
            // Sets the reverse of Reset's flag pair, so the animator always sees exactly one of
            // Reset and Touch as true.
            this.effectAnimator.animator.SetBool(ResetId, false);
            this.effectAnimator.animator.SetBool(TouchId, true);

            if(callback != null)
            {
                this.effectAnimator.AddStateExitOneTimeListener(this.TouchEffectStateName, callback);
            }
        }
    }
}
