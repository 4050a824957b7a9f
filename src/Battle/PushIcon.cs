/*
 * A single push-power icon whose visible states are driven by Animator triggers and one-time
 * state-entry listeners. Each public method returns an AnimationBlock that does nothing until it
 * is executed. Show reveals a hidden icon and Absorbed plays the absorption, optionally flying to
 * a destination, then destroys the icon on reaching Done. Disappear hides it, and Judge passes the
 * self-minus-opponent value to the animator. The flight moves the icon in X and Z only and keeps
 * its height.
 */
using System.Collections;
using AnimationBlockLibrary;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle
{
    public class PushIcon : MonoBehaviour
    {
        [SerializeField]
        Belretec.Common.AnimatorHelper animator;

        [SerializeField]
        private float flyTime = 0.2f;

        /// <summary>
        /// Hashed once so that triggers, parameters and states are looked up by integer.
        /// </summary>
        private static readonly int AbsorptionID = Animator.StringToHash("absorption");
        private static readonly int LightballID = Animator.StringToHash("SmallSoldierLightball");
        private static readonly int DoneID = Animator.StringToHash("Done");
        private static readonly int AppearID = Animator.StringToHash("appear");
        private static readonly int DisappearID = Animator.StringToHash("disappear");
        private static readonly int SelfMinusOpponentID = Animator.StringToHash("selfMinusOpponent");
        private static readonly int JudgeID = Animator.StringToHash("judge");

        public AnimationBlock Show()
        {
            return new SingleAnimation(() =>
            {
                // The this check skips the step if the icon was destroyed before the block ran.
                // Only a hidden icon gets the appear trigger, so showing it twice does not replay
                // the animation.
                if (this != null && !gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    animator.animator.SetTrigger(AppearID);
                }
            });
        }

        public AnimationBlock Absorbed(Transform lightballDestination)
        {
            return new SingleAnimation(callback =>
            {
                // Activated first so that an icon still hidden can run the absorption.
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                animator.animator.SetTrigger(AbsorptionID);
                if (lightballDestination != null)
                {
                    animator.AddStateEnterOneTimeListener(LightballID, () =>
                    {
                        FlyTo(lightballDestination);
                    });
                }
                // The block completes only on entering Done, after which the icon destroys itself,
                // so callers must not use it again.
                animator.AddStateEnterOneTimeListener(DoneID, () =>
                {
                    callback();
                    Destroy(gameObject);
                });
            });
        }

        public AnimationBlock Disappear()
        {
            return new SingleAnimation(callback =>
            {
                // An inactive icon never reaches Done, so in that case the block completes at once
                // instead of waiting.
                if (gameObject.activeInHierarchy)
                {
                    animator.animator.SetTrigger(DisappearID);
                    animator.AddStateEnterOneTimeListener(DoneID, callback);
                }
                else
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Completes as soon as the values are set, without waiting for the judge animation.
        /// </summary>
        public AnimationBlock Judge(int selfMinusOpponent)
        {
            return new SingleAnimation(() =>
            {
                animator.animator.SetInteger(SelfMinusOpponentID, selfMinusOpponent);
                animator.animator.SetTrigger(JudgeID);
            });
        }

        private void FlyTo(Transform target)
        {
            StartCoroutine(FlyToCR(target));
        }

        private IEnumerator FlyToCR(Transform target)
        {
            // Only X and Z are interpolated, with the Vector2's y holding world Z. The target is
            // read every frame, so a moving target is followed. With flyTime 0.2 and a 0.05 s
            // frame, each frame covers a quarter of the way.
            var origin = new Vector2(transform.position.x, transform.position.z);
            var progress = 0f;
            while(progress < flyTime)
            {
                progress += Time.deltaTime;
                var newPos = Vector2.Lerp(origin, new Vector2(target.position.x, target.position.z), progress / flyTime);
                transform.position = new Vector3(newPos.x, transform.position.y, newPos.y);
                yield return null;
            }
            // Puts the icon exactly on the target's final X and Z once time runs out.
            transform.position = new Vector3(target.position.x, transform.position.y, target.position.z);
        }
    }
}
