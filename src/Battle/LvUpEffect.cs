/*
 * Plays the level-up and skill-up animations through Animator triggers and exposes its Canvas so
 * the owner can match its sorting.
 */
using UnityEngine;

namespace Belretec.Battle
{
    public class LvUpEffect : MonoBehaviour
    {
        static readonly string LvUpAnimationName = "LvUp";
        static readonly string SkillUpAnimationName = "SkillUp";

        [SerializeField] Animator animator;
        [SerializeField] Canvas canvas;

        /// <summary>
        /// Set by OnLvUp; a captain whose flag is set is no longer switched to the clap pose.
        /// </summary>
        public bool shown;

        public Canvas Canvas => canvas;

        public void LvUp()
        {
            animator.SetTrigger(LvUpAnimationName);
        }

        public void SkillUp()
        {
            animator.SetTrigger(SkillUpAnimationName);
        }
    }
}
