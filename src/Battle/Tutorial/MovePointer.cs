/*
 * Tutorial pointer that highlights one target at a time through an animator. Each Show method sets
 * the Target integer and fires Start. ShowMove also slides the pointer back and forth between two
 * local positions in a loop, timed by the square count. Hide stops that coroutine and sets the
 * target to Hidden.
 */
using System.Collections;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle.Tutorial
{
    /// <summary>
    /// animatorHelper.animator.SetInteger("Target", <see cref="Target"/> index)してからSetTriggerで起動する
    /// </summary>
    public class MovePointer : MonoBehaviour
    {
        /// <summary>
        /// These values are sent as the animator's Target integer.
        /// </summary>
        public enum Target
        {
            Hidden     = -1
          , Move       = 1
          , Skill      = 4
          , GUIDetail  = 5 
          , SkillName  = 6 
          , SpeedOrder = 7 
          , Decide     = 8
          , Timer      = 9
          , Push       = 10
        }

        public AnimatorHelper animatorHelper;
        /// <summary>
        /// Seconds per square for the move loop; ShowMove multiplies it by distance.
        /// </summary>
        [SerializeField] private float durationOneSquare = 1.0f;
        [SerializeField] private AnimationCurve moveCurve;

        /// <summary>
        /// Only the most recent move coroutine is kept here, so Hide can stop it.
        /// </summary>
        private Coroutine animation;

        public void ShowGUIDetail()
        {
            Show(Target.GUIDetail);
        }

        public void ShowSkill()
        {
            Show(Target.Skill);
        }

        public void ShowMove(Vector2 src, Vector2 dest, int distance)
        {
            Show(Target.Move);
            animation = StartCoroutine(Animation(src, dest, durationOneSquare * distance));
        }

        public  void ShowSkillName()
        {
            Show(Target.SkillName);
        }


        public  void ShowSpeedOrder()
        {
            Show(Target.SpeedOrder);
        }

        public void ShowDecide()
        {
            Show(Target.Decide);
        }

        public void ShowTimer()
        {
            Show(Target.Timer);
        }

        public void ShowPush()
        {
            Show(Target.Push);
        }

        private IEnumerator Animation(Vector2 src, Vector2 dest, float duration)
        {
            float time = 0;
            while (true) {
                // Example: durationOneSquare 1.0 and distance 3 give a 3 second cycle. At 1.5 s, t
                // is 0.5, which is then fed through moveCurve.
                float t = time / duration;
                transform.localPosition = Vector2.Lerp(src, dest, moveCurve.Evaluate(t));
                yield return null;
                // time is wrapped back into one cycle, so the pointer restarts at src instead of
                // stopping at dest.
                time += Time.deltaTime;
                while (time > duration) time -= duration;
            }
        }

        private void Show(Target target)
        {
            gameObject.SetActive(true);
            animatorHelper.animator.SetInteger("Target", (int) target);
            animatorHelper.animator.SetTrigger("Start");
        }

        /// <summary>
        /// animator側はunavailableに従ってしろ
        /// </summary>
        public void Hide()
        {
            animatorHelper.animator.SetInteger("Target", (int) Target.Hidden);
            animatorHelper.animator.SetTrigger("Start");
            if (animation != null) StopCoroutine(animation);
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }
    }
}
