/*
 * Talk panel for the home tutorials, driving show, hide and raised positions through Animator
 * booleans. Scenario lines pass through ConvertScenario, which puts the first captain's name in
 * place of a placeholder. Taps on the panel advance the talk, and the listeners are attached in
 * Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.Talk;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belretec.Home.Tutorial
{
    public class HomeTutorialTalkRoot : PanctuatedCardTalkRoot
    {
        private const string ShowStateName = "Show";
        private const string UpStateName = "Up";
        private const string FirstCaptainKeyword = "{firstCaptain}";
        [SerializeField] SingleTouchEventTrigger touchSingleTouchEventTrigger;
        [SerializeField] ButtonEventTrigger allSkip;
        [SerializeField] private SingleTouchEventTrigger eventTrigger;
        [SerializeField] private Animator animator;
        [SerializeField] private Image backGradation;

        private string firstCaptainName;

        public enum ViewMode
        {
            Default,
            Up
        }

        /// <summary>
        /// Manual advance only, with 0.5 seconds of stay when a line has no audio and no move time.
        /// </summary>
        public IEnumerator InitAsync(Scenario scenario)
        {
            var param = new CardTalkParameter
            {
                doPlayAuto = false,
                stayDurationWhenNoAudio = 0.5f,
                moveDuration = 0f
            };
            return InitAsync(scenario, param, ConvertScenario);
        }

        /// <summary>
        /// The name is looked up once and cached. A line such as "{firstCaptain} is ready" has
        /// every placeholder replaced with the hero's main name, or with a fixed default when the
        /// card or hero data is missing.
        /// </summary>
        private ScenarioWordsData ConvertScenario(ScenarioWordsData data)
        {
            if (firstCaptainName == null)
            {
                firstCaptainName = CardStorage.Instance
                    .GetDataById(TutorialFirstCardStorage.Instance
                        .GetDataByFirstCaptain(TutorialStatusStorage.Instance.GetFirstCaptain()).cardId)
                    .FlatMap(a => a.HeroData).Map(a => a.mainName)
                    .GetOrElse("あなたの武将");
            }
            data.words = data.words.Replace(FirstCaptainKeyword, firstCaptainName);
            return data;
        }

        protected override void Show()
        {
            animator.SetBool(ShowStateName, true);
        }

        /// <summary>
        /// Clears Up as well, so the next Show starts from the default position.
        /// </summary>
        protected override void Hide()
        {
            animator.SetBool(ShowStateName, false);
            animator.SetBool(UpStateName, false);
        }

        /// <summary>
        /// Up raises the panel and hides the back gradation, and Default restores both. Any other
        /// value is treated as Default.
        /// </summary>
        public void SetViewMode(ViewMode mode)
        {
            switch (mode)
            {
                case ViewMode.Up:
                    animator.SetBool(UpStateName, true);
                    backGradation.gameObject.SetActive(false);
                    break;
                case ViewMode.Default:
                default:
                    animator.SetBool(UpStateName, false);
                    backGradation.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Activates the GameObject before setting the hidden state, leaving the root active but
        /// hidden ahead of InitAsync.
        /// </summary>
        public void HideWithActive()
        {
            gameObject.SetActive(true);
            Hide();
        }
        
        void Start()
        {
            if (allSkip != null)
            {
                allSkip.onClick.AddListener(SkipSection);
            }

            if (eventTrigger != null)
            {
                eventTrigger.PointerClick.AddListener(OnClick);
            }
        }

        void OnDestroy()
        {
            if (allSkip != null)
            {
                allSkip.onClick.RemoveListener(SkipSection);
            }

            if (eventTrigger != null)
            {
                eventTrigger.PointerClick.RemoveListener(OnClick);
            }
        }

        private void OnClick(PointerEventData eventData)
        {
            Next();
        }
    }
}
