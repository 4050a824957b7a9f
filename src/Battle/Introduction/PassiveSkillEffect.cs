/*
 * Displays one signed number with a fade and a count. Fade waits for an animator event after the
 * BaseFade trigger. SetNumber fires NumberUp while a coroutine counts the text from the stored
 * number to the new one. currentNumber holds the latest target, and a new SetNumber cuts short any
 * count still running.
 */
using AnimationBlockLibrary;
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Belretec.Battle.Introduction
{
    public class PassiveSkillEffect : MonoBehaviour
    {
		public AnimatorHelper animator;

        [SerializeField]
        private Text numberText;

        [SerializeField]
        private Text operatorText;

        [SerializeField]
        private Font plusFont;

        [SerializeField]
        private Font minusFont;
        /// <summary>
        /// Updated as soon as a count starts, not when it ends.
        /// </summary>
        int currentNumber;
        public int CurrentNumber{get{return currentNumber;}}

        System.Collections.IEnumerator currentNumberAnim = null;
        Action currentCallback;

        [SerializeField]
        float numberAnimTime = 0.2f;

        void Start()
        {
            numberText.text = "0";
        }

        public AnimationBlock Fade()
        {
            return new SingleAnimation(callback =>
                    {
                        // The block completes on the animator's next animation event after
                        // BaseFade is triggered.
                        animator.AddAnimationEventOneTimeListener(callback);
			            animator.animator.SetTrigger("BaseFade");
                    });
        }

        public AnimationBlock SetNumber(int value)
        {
            var anim = new ParallelAnimationCollection();
            anim.Add(callback =>
                    {
			            animator.animator.SetTrigger("NumberUp");
                        animator.AddAnimationEventOneTimeListener(callback);
                    });
            anim.Add(callback =>
                    {
                        // A count still running is stopped and its callback invoked, so the block
                        // that started it still completes.
                        if (currentNumberAnim != null)
                        {
                            StopCoroutine(currentNumberAnim);
                            currentCallback.SafeCall();
                        }
                        // Starts from the previous target, which can differ from the number on
                        // screen when that count was cut short.
                        currentNumberAnim = NumberAnimation(currentNumber, value, callback);
                        StartCoroutine(currentNumberAnim);
                        currentCallback = callback;
                        currentNumber = value;
                    });
            return anim;
        }
                
        System.Collections.IEnumerator NumberAnimation(int start, int target, Action callback)
        {
            var startTime = Time.time;
            var currentTime = 0f;
            var current = start;
            // Each pass waits a frame, then shows the lerp at the time measured on the previous
            // pass, truncated toward zero by the cast. For example, 0 to 50 over 0.2 seconds shows
            // 25 once 0.1 seconds have been measured. With numberAnimTime at 0 or less, the loop
            // is skipped and the target is written at once.
            while(numberAnimTime > currentTime)
            {
                yield return null;//無理矢理
                var before = current;
                current = (int)Mathf.Lerp(start, target, currentTime / numberAnimTime);
                // Font and operator change only when the value crosses zero between passes.
                if (current < 0 && before >= 0)
                {
                    numberText.font = minusFont;
                    operatorText.text = "-";
                }
                else if (current >= 0 && before < 0)
                {
                    numberText.font = plusFont;
                    operatorText.text = "+";
                }
                numberText.text = Mathf.Abs(current).ToString();
                currentTime = Time.time - startTime;
            }
            // Writes the target the same way as the loop: the absolute value beside a separate
            // operator, with the matching font.
            numberText.font = target < 0 ? minusFont : plusFont;
            operatorText.text = target < 0 ? "-" : "+";
            numberText.text = Mathf.Abs(target).ToString();
            currentNumberAnim = null;
            currentCallback = null;
            callback.SafeCall();
        }
    }
}
