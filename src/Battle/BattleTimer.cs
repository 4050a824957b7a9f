/*
 * Runs a countdown shown as a number and a draining circle meter. StartCounter launches a
 * coroutine that subtracts frame deltas, in scaled or real time, and updates the display. Near the
 * end it switches into hurry mode and plays countdown sound effects, then hides the timer and
 * invokes the callback. isCounting prevents a second concurrent countdown, and ForceStopCounter
 * cancels the coroutine and hides the timer without invoking the callback. The sound list is
 * exposed through Sounds, and its cues can be swapped with ReplaceSound.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class BattleTimer : MonoBehaviour, ICriWareSoundOwner
    {
        [SerializeField]
        private BattleGUI battleGUI;

        public Singletons Singletons { get { return battleGUI.Singletons; } }

        [SerializeField]
        private Animator timerAnimator;
        [SerializeField]
        private AnimatorHelper hurryUpAnimator;
        [SerializeField]
        private GameObject meterObject;
        [SerializeField]
        private GameObject counterObject;
        [SerializeField]
        private Text playerCounterText;
        [SerializeField]
        private Image playerCircleMeter;
        [SerializeField]
        private Font normalFont;
        [SerializeField]
        private Font hurryFont;

        /// <summary>
        /// The number of whole seconds left at which hurry mode starts. The hurry font and the
        /// hurry animator fire only when the count reaches exactly this value.
        /// </summary>
        [SerializeField]
        private int hurryTime = 5;

        [SerializeField]
        private SoundInfo[] countDownSE = new SoundInfo[0];
        public System.Collections.Generic.IEnumerable<ISoundPlayable> Sounds
        {
            get { return countDownSE.Select(s => (ISoundPlayable)s); }
        }

        /// <summary>
        /// Rebuilds the array, replacing each entry whose cue matches original with a new SoundInfo
        /// copied from after's cue sheet, cue name, type and start offset. Non-matching entries are
        /// kept.
        /// </summary>
        public void ReplaceSound(ISoundPlayable original, ISoundPlayable after)
        {
            countDownSE = countDownSE.Select(se => se.IsSameCue(original) ? new SoundInfo(after.CueSheet, after.CueName, after.Type, after.StartOffset) : se).ToArray();
        }

        public Image CircleMeter { get { return playerCircleMeter; } }
        /// <summary>
        /// The number of integer seconds left.
        /// </summary>
        public int TicksLeft { get; private set; }
        bool isCounting;
        Coroutine coroutine;

        public int CounterValue
        {
            set
            {
                playerCounterText.text = string.Format("{00}", Mathf.Max(0, value));
            }
        }

        void Start()
        {
        }

        /// <summary>
        /// A call made while a countdown is running is logged and dropped, and its callback is
        /// never invoked.
        /// </summary>
        public void StartCounter(int counter, bool realTime, Action callback)
        {
            if(isCounting)
            {
                Debug.LogError("Already counting!");
                return;
            }
            coroutine = StartCoroutine(CounterCR(counter, realTime, callback));
        }

        public void ForceStopCounter()
        {
            if(!isCounting)
            {
                return;
            }
            StopCoroutine(coroutine);
            isCounting = false;
            ForceHideTimer();
        }

        public void ShowTimer()
        {
            timerAnimator.SetBool("IsStart", true);
        }

        public void ForceHideTimer()
        {
            timerAnimator.SetTrigger("ForceStop");
            timerAnimator.SetBool("IsStart", false);
            hurryUpAnimator.animator.SetTrigger("HurryEnd");
        }

        IEnumerator CounterCR(int counter, bool realTime, Action callback)
        {
            isCounting = true;
            ShowTimer();
            // With counter 0 the loop body never runs, so the timer is shown, hidden again and the
            // callback fires on the coroutine's first step.
            float totalTime = counter;
            float timeLeft = totalTime;
            playerCounterText.font = normalFont;
            CounterValue = Mathf.CeilToInt(timeLeft);

            int previousTicksLeft = -1;
            int nextSE = countDownSE.Length - 1;
            // realTime reads realtimeSinceStartup, which ignores Time.timeScale, so the countdown
            // keeps running when the game is slowed or paused through time scale. Otherwise the
            // scaled Time.time is used.
            float currentTime = realTime ? Time.realtimeSinceStartup : Time.time;

            while (timeLeft > 0)
            {
                yield return null;
                // 差分
                var previousTime = currentTime;
                currentTime = realTime ? Time.realtimeSinceStartup : Time.time;

                timeLeft -= currentTime - previousTime;
                CircleMeter.fillAmount = timeLeft / totalTime;
                TicksLeft = Mathf.CeilToInt(timeLeft);
                // Fires on each whole-second change at or below hurryTime. previousTicksLeft
                // starts at -1, so a countdown that starts below hurryTime triggers on its first
                // frame. Such a countdown never reaches the == hurryTime branch, so the font stays
                // normal.
                if(TicksLeft <= hurryTime && previousTicksLeft != TicksLeft)
                {
                    if(TicksLeft == hurryTime)
                    {
                        hurryUpAnimator.animator.SetTrigger("HurryUp");
                        playerCounterText.font = hurryFont;
                    }
                    timerAnimator.SetTrigger("HurryUp");
                }
                // Sound index k plays once timeLeft drops to k + 0.25. With four sounds, index 3
                // plays at 3.25s, index 2 at 2.25s and index 1 at 1.25s. Index 0 is blocked here,
                // because TicksLeft is 1 below 1.0s, and the next check plays it when time runs
                // out.
                if(timeLeft <= nextSE + 0.25f && TicksLeft > 1)
                {
                    countDownSE[nextSE].Play();
                    --nextSE;
                }
                if(nextSE == 0 && timeLeft <= 0)
                {
                    countDownSE[0].Play();
                    --nextSE;
                }
                previousTicksLeft = TicksLeft;
                CounterValue = TicksLeft;
            }
            isCounting = false;
            CircleMeter.fillAmount = 1;
            timerAnimator.SetBool("IsStart", false);
            timerAnimator.SetTrigger("HurryEnd");
            hurryUpAnimator.animator.SetTrigger("HurryEnd");
            callback.SafeCall();
        }
    }
}
