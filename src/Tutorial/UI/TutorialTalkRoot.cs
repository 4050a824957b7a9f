/*
 * Plays a tutorial conversation. Init starts a coroutine that first refreshes the user info cache
 * over the network. It then initialises the card talk manager for manual advance, with the touch
 * prompt hidden while a line plays. Finally it starts playback and wires taps to Next and the skip
 * button to SkipAll.
 */
using System.Collections;

using Belretec.Common.Talk;
using Belretec.Common.UI.Input.Single;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Common.UI.Input;
using Belretec.Common.Cache;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Belretec.Tutorial.UI
{
    public class TutorialTalkRoot : MonoBehaviour
    {
        [SerializeField] private RectTransform cardTalkPortraitTransform = null;

        [SerializeField] private Text speakerNameText  = null;
        [SerializeField] private Text speechContentText = null;

        [SerializeField] private GameObject cardTalkPortraitManagerPrefab = null;

        [SerializeField] private SingleTouchEventTrigger touchSingleTouchEventTrigger = null;
        [SerializeField] private ButtonEventTrigger allSkip = null;

        [SerializeField] private CardTalkManager cardTalkManager = null;
        [SerializeField] private Image touchImage = null;

        public void Init(long scenarioId)
        {
            StartCoroutine(InitAsync(scenarioId));
        }

        private IEnumerator InitAsync(long scenarioId)
        {
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                UserInfoCache.Instance.UpdateCacheRequest()
            ));

            var talkParameter = new CardTalkParameter();
            // Turning off auto play means lines advance only through the tap listener added below.
            talkParameter.doPlayAuto = false;
            // The touch prompt image is hidden while a line is playing and shown again when it
            // finishes, as a cue to tap.
            talkParameter.onStartOne = (_) => 
            {
                touchImage.gameObject.SetActive(false);
            };
            talkParameter.onFinishOne = (_) => 
            {
                touchImage.gameObject.SetActive(true);
            };
            talkParameter.onFinishAll = () =>
            {
                Debug.Log("Play Done ALL");
            };
            talkParameter.portraitSize = 250;
            talkParameter.portraitSizeMini = 200;

            // The scenario data is passed through unchanged.
            yield return cardTalkManager.InitAsync(scenarioId, talkParameter, (scenarioData) =>
            {
                return scenarioData;
            });
            
            // 基本的な操作用の初期化
            cardTalkManager.Play();
            // Input is wired only after Play, so taps and skips during loading have no effect from
            // this code.
            touchSingleTouchEventTrigger.PointerClick.AddListener((PointerEventData eventData) => { cardTalkManager.Next(); });
            // Clearing earlier listeners leaves SkipAll as the only handler this code registers on
            // the skip button.
            allSkip.onClick.RemoveAllListeners();
            allSkip.onClick.AddListener(() => { cardTalkManager.SkipAll(); });
        }
    }
}
