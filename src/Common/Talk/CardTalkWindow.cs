/*
 * Shows one scenario line at a time in a talk window with two portraits. Init hands the scenes and
 * portrait settings to the portrait manager and, once it has loaded, places everything for the
 * lowest scene key before calling back. Play runs a chain of callbacks: Prepare loads the voice;
 * Move fades the window, swaps the portrait and text areas or animates the portraits; PlayAudio
 * plays the voice or waits; and Finish clears the playing state. Stop only marks the running index
 * as skipped and stops its voice, so the later steps pass on at once. The side the portraits are
 * on is read from world x positions rather than stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belretec.Common.Enum;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.User;

using Belretec.Network.API.Models.Responses;

using Elrezo;

using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.Talk
{
    [RequireComponent(typeof(CanvasGroup))]
    public partial class CardTalkWindow : MonoBehaviour
    {
        /// <summary>
        /// Side of the portrait area; Left means the text area lies to its right.
        /// </summary>
        private enum PortraitAreaPosition
        {
            Left, Right
        }

        [SerializeField]
        private CanvasGroup talkWindowCanvas = null;

        /// <summary>
        /// Placeholder in the scene words that GetDisplayWords replaces with the player's name.
        /// </summary>
        private const string KeyWordUserName = "{username}";

        [SerializeField]
        private CardTalkPortraitManager portraitManager = null;

        [SerializeField]
        private RectTransform talkTextTransform = null;

        /// <summary>
        /// With Down, the window enters from 50 units above and leaves upward; any other value
        /// makes it enter from below and leave downward.
        /// </summary>
        [SerializeField]
        private Direction slideInDirection = Direction.Down;

        [SerializeField]
        private Image talkPaperImage = null;

        [SerializeField]
        private Sprite talkPaperSpriteDefault = null;

        [SerializeField]
        private Sprite talkPaperSpriteFriend = null;

        [SerializeField]
        private Sprite talkPaperSpriteEnemy = null;
        /// <summary>
        /// Name plate tints chosen per TalkAreaType in BuildTextArea; the Default tint also covers
        /// any type other than Friend and Enemy.
        /// </summary>
        static readonly Color DefaultNameBaseColor = new Color(0.52156866f, 0.31764707f, 0.09803922f);
        static readonly Color FriendNameBaseColor = new Color(0.19215687f, 0.21568628f, 0.6509804f);
        static readonly Color EnemyNameBaseColor = new Color(0.6627451f, 0f, 0f);

        [SerializeField]
        private Image nameBaseImage = null;

        [SerializeField]
        private Text speakerNameText = null;

        [SerializeField]
        private Text speakerContentText = null;

        [SerializeField]
        private Text effectText = null;

        [SerializeField]
        private Image textAreaShadow = null;
        
        /// <summary>
        /// Keyed by scene index. Keys may have gaps, so Move looks backward for the nearest earlier
        /// scene that exists.
        /// </summary>
        private Dictionary<long, ScenarioWordsData> scenes;
        /// <summary>
        /// Handle of the voice now playing, or None when nothing plays; kept so Stop, Finish and
        /// OnDisable can cut it off.
        /// </summary>
        private Option<CriAtomExPlayback> playingSound = Option<CriAtomExPlayback>.None();

        private float slideDuration;
        private float stayDurationWhenNoAudio;

        /// <summary>
        /// True from Play until Finish; exposed through IsScenePlaying.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Set by Stop for the running scene and cleared by the next Play; while set, Prepare and
        /// PlayAudio pass on at once.
        /// </summary>
        private bool doSkip;
        /// <summary>
        /// Null when idle. Stop compares against it, so a stale index does nothing.
        /// </summary>
        private long? playingSceneIndex;

        /// <summary>
        /// Empties the window: the name plate is hidden, all texts are cleared and the shadows are
        /// turned off. Window visibility and portrait places are left as they are.
        /// </summary>
        public void ClearnUp()
        {
            if (nameBaseImage != null)
            {
                nameBaseImage.gameObject.SetActive(false);
            }

            speakerNameText.text = string.Empty;
            speakerContentText.text = string.Empty;
            if (effectText != null)
            {
                effectText.text = string.Empty;
            }

            this.SetShadow(false);
        }

        /// <summary>
        /// Scenes are kept by reference. onInitialized runs only after the portrait manager has
        /// loaded every speaker and the first scene has been placed.
        /// </summary>
        public void Init(
            Dictionary<long, ScenarioWordsData> scenes,
            float portraitSize, float portraitSizeMini, float moveDuration, float slideDuration,
            float stayDurationWhenNoAudio,
            Action onInitialized)
        {
            this.scenes = scenes;

            this.slideDuration = slideDuration;
            this.stayDurationWhenNoAudio = stayDurationWhenNoAudio;

            this.portraitManager.Init(scenes, portraitSize, portraitSizeMini, moveDuration, slideDuration, () =>
			{
                this.InitializePortraitPosition();
                onInitialized.SafeCall();
            });
        }

        private void InitializePortraitPosition()
        {
            // first is the lowest key, or 0 with no scenes; in that case ContainsKey fails and the
            // window is hidden. The window starts visible and unshadowed only when the first scene
            // is index 0. With keys {3, 5}, first is 3, alpha becomes 0 and the shadows turn on,
            // so scene 3 later enters through the fade-in in Move.
            long first = this.scenes.Count > 0 ? this.scenes.Keys.MinBy(key => key) : 0;
            if (!this.scenes.ContainsKey(first))
			{
                this.talkWindowCanvas.alpha = 0;
                return;
            }

            var scene = this.scenes[first];
            this.portraitManager.Setup(scene);
            this.SwapPortraitArea(scene);
            this.talkWindowCanvas.alpha = (first != 0) ? 0 : 1;
            this.SetShadow(first != 0);
        }

        public bool IsScenePlaying
        {
            get
            {
                return this.isPlaying;
            }
        }

        public void Play(long sceneIndex)
        {
            // An index with no scene ends at once, with the shadows on and isPlaying false again
            // before returning. Otherwise the steps run in order, each started from the previous
            // one's callback.
            this.isPlaying = true;
            this.doSkip = false;

            this.playingSceneIndex = sceneIndex;
            if (!this.scenes.ContainsKey(sceneIndex))
            {
                this.SetShadow(true);
                this.Finish(sceneIndex);
                return;
            }

            var scene = scenes[sceneIndex]; 
            this.SetShadow(false);

            this.Prepare(scene, audioClip =>
            {
                this.Move(sceneIndex, () =>
                {
                    this.PlayAudio(
                        scene,
                        audioClip,
                        () => {
                            this.Finish(sceneIndex);
                        });
                });
            });
        }

        private void FadeTalkArea(bool fadeIn, Action callback)
        {
            this.StartCoroutine(this.FadeTalkAreaEnumerator(fadeIn, callback));
        }

        private IEnumerator FadeTalkAreaEnumerator(bool fadeIn, Action callback)
        {
            // rate is the elapsed time over fadeTime, kept within 0..1 by Lerp; alpha moves from
            // fromAlpha to toAlpha while y slides 50 units. Example: with fadeTime 0.5, a fade in
            // and Down, at 0.25 s the rate is 0.5, alpha is 0.5 and y is 25 above the rest place.
            // A fadeTime of zero or less skips the loop.
            var fadeTime = this.slideDuration;

            float slideSize = this.slideInDirection == Direction.Down ? 50 : -50;

            int fromAlpha = fadeIn ? 0 : 1;
            int toAlpha = fadeIn ? 1 : 0;

            var startTime = Time.time;
            var currentTime = 0f;
            var pos = this.talkWindowCanvas.transform.localPosition;
            var startY = pos.y + (fadeIn ? slideSize : 0);
            while (fadeTime > currentTime)
            {
                var rate = Mathf.Lerp(0f, 1f, currentTime / fadeTime);
                this.talkWindowCanvas.alpha = fromAlpha - (fromAlpha - toAlpha) * rate;

                var nextY = startY + (fadeIn ? -slideSize : slideSize) * rate;
                this.talkWindowCanvas.gameObject.transform.localPosition = new Vector3(pos.x, nextY, pos.z);

                currentTime = Time.time - startTime;
                yield return null;
            }

            // The final alpha is set and the starting position restored, so even a fade out leaves
            // the window at its rest place, only transparent.
            this.talkWindowCanvas.alpha = toAlpha;
            this.talkWindowCanvas.gameObject.transform.localPosition = pos;

            callback.SafeCall();
        }

        public void Stop(long sceneIndex)
        {
            // Ignored unless sceneIndex is the scene now playing. Finish is not called here, so
            // isPlaying stays true until the chain reaches Finish.
            if (this.playingSceneIndex.HasValue && sceneIndex == this.playingSceneIndex.Value)
            {
                this.StopAudio();
                this.doSkip = true; // 次シーンに進ませないために必要なフラグ。
            }
        }

        private void Prepare(ScenarioWordsData scene, Action<ISoundPlayable> callback)
        {
            // While skipping, no voice is loaded and null is passed on; otherwise the scene's
            // LoadVoice coroutine hands the clip to callback.
            if (this.doSkip)
            {
                callback.SafeCall(null);
                return;
            }

            this.StartCoroutine(scene.LoadVoice(callback));
        }

        /// <summary>
        /// Shadows the portraits and the text area together; the portrait manager may be unset.
        /// </summary>
        private void SetShadow(bool isOn)
        {
            if (this.portraitManager != null)
            {
                this.portraitManager.SetShadow(isOn);
            }

            this.SetTextAreaShadow(isOn);
        }

        private void Move(long sceneIndex, Action callback)
        {
            ScenarioWordsData prevScene = null;
            ScenarioWordsData nextScene = this.scenes[sceneIndex];

            float currentAlpha = this.talkWindowCanvas.alpha;
            // A nonzero TalkAreaState hides the area for that scene. Comparing the target alpha
            // with the current alpha picks the path: showing, hiding, or staying as is.
            float nextAlpha = nextScene.TalkAreaState != 0 ? 0.0f : 1.0f;

            // Example: sceneIndex 5 with keys {2, 5} checks 4, 3 and 2 and takes scene 2. With no
            // earlier key, prevScene stays null and the portrait manager places the portraits
            // directly.
            for (long index = sceneIndex - 1; index >= 0 && prevScene == null; index--)
            {
                if (this.scenes.ContainsKey(index))
                {
                    prevScene = this.scenes[index];
                    break;
                }
            }

            if (currentAlpha < nextAlpha)
            {
                // Side and text are set while the window is still transparent, the portraits are
                // snapped into place, and only then does the window fade in.
                this.SwapPortraitArea(nextScene);
                this.BuildTextArea(nextScene);
                this.portraitManager.Move(prevScene, nextScene, true, () =>
                {
                    this.FadeTalkArea(true, callback);
                });
            }
            else if (currentAlpha > nextAlpha)
            {
                // Hiding only fades out; text and portraits keep the previous scene.
                this.FadeTalkArea(false, callback);
            }
            else
            {
                var currentSide = this.CurrentSide();
                // A side change while the window is hidden needs no fade. A side change while it
                // is visible fades out, swaps, snaps the portraits and fades back in. On the same
                // side, the manager animates from the previous scene.
                if (currentSide != this.GetPortraitAreaSide(nextScene) && nextAlpha == 0)
                {
                    this.SwapPortraitArea(nextScene);
                    this.BuildTextArea(nextScene);
                    this.portraitManager.Move(prevScene, nextScene, true, callback);
                }
                else if (currentSide != this.GetPortraitAreaSide(nextScene))
                {
                    this.FadeTalkArea(false, () =>
                    {
                        this.SwapPortraitArea(nextScene);
                        this.BuildTextArea(nextScene);
                        this.portraitManager.Move(prevScene, nextScene, true, () =>
                        {
                            this.FadeTalkArea(true, callback);
                        });
                    });
                }
                else
                {
                    this.portraitManager.Move(prevScene, nextScene, false, callback);
                }
            }
        }

        /// <summary>
        /// Plays the line's voice and goes on when it ends (at once when it cannot play); a line
        /// without a voice stays for a fixed time instead. A skipped line goes on at once.
        /// </summary>
        private void PlayAudio(ScenarioWordsData scene, ISoundPlayable audioClip, Action callback)
        {
            if (this.doSkip)
            {
                callback.SafeCall();
                return;
            }
            if (audioClip != null)
            {
                // The handle is stored for StopAudio, and callback is handed to the player to run
                // when the voice ends.
                this.playingSound = audioClip.Play(callback);
                return;
            }
            // Without a voice, the scene waits stayDurationWhenNoAudio seconds before going on.
            this.StartCoroutine(this.StayWhenNoAudio(callback));
        }

        private IEnumerator StayWhenNoAudio(Action callback)
        {
            yield return new WaitForSeconds(this.stayDurationWhenNoAudio);
            callback.SafeCall();
        }

        private void StopAudio()
        {
            // Only a defined handle is stopped; it is then reset, so a second call does nothing.
            if (this.playingSound.IsDefined)
            {
                SoundManager.Instance.Stop(this.playingSound.Value);
                this.playingSound = Option<CriAtomExPlayback>.None();
            }
        }

        private void Finish(long sceneIndex)
        {
            // Stops the voice as well, and clearing playingSceneIndex makes a later Stop for this
            // index do nothing.
            this.StopAudio();
            this.isPlaying = false;
            this.playingSceneIndex = null;
        }

        private void OnDisable()
        {
            // Keeps a voice from playing on after the window is disabled.
            this.StopAudio();
        }

        private PortraitAreaPosition GetPortraitAreaSide(ScenarioWordsData scene)
        {
            // Default and Friend put the portraits on the left; Enemy and any other type put them
            // on the right.
            switch (scene.TalkAreaType)
            {
                case TalkAreaType.Default:
                case TalkAreaType.Friend:
                    return PortraitAreaPosition.Left;

                default:
                    return PortraitAreaPosition.Right;
            }
        }

        private void SwapPortraitArea(ScenarioWordsData scene)
        {
            Debug.Assert(scene != null);

            // Returns early when the portraits are already on the scene's side. Otherwise the
            // portrait area moves by the text area width and the text area moves by the portrait
            // area width, in opposite directions. Example: on Left, with a text width of 600 at
            // scale 1 and a portrait width of 300, the portraits shift by +600 and the text by
            // -300.
            var currentSide = this.CurrentSide();
            if (currentSide == this.GetPortraitAreaSide(scene))
            {
                return;
            }

            var portraitAreaWidth = ((this.portraitManager.transform as RectTransform)).sizeDelta.x;
            var textAreaWidth = this.talkTextTransform.sizeDelta.x * this.talkTextTransform.localScale.x;

            var currentPortraitPosition = this.portraitManager.transform.localPosition;
            var currentTextPosition = this.talkTextTransform.localPosition;

            var nextPortraitPosition = new Vector3(currentPortraitPosition.x + textAreaWidth * (currentSide == PortraitAreaPosition.Left ? 1 : -1), currentPortraitPosition.y, currentPortraitPosition.z);
            var nextTextPosition = new Vector3(currentTextPosition.x + portraitAreaWidth * (currentSide == PortraitAreaPosition.Left ? -1 : 1), currentTextPosition.y, currentTextPosition.z);

            this.portraitManager.transform.localPosition = nextPortraitPosition;
            this.talkTextTransform.localPosition = nextTextPosition;
        }

        private PortraitAreaPosition CurrentSide()
        {
            // Uses world x; equal positions count as Right.
            float textAreaPositionX = talkTextTransform.position.x;
            float portraitAreaPositionX = this.portraitManager.transform.position.x;

            return textAreaPositionX > portraitAreaPositionX ? PortraitAreaPosition.Left : PortraitAreaPosition.Right;
        }

        private void BuildTextArea(ScenarioWordsData scene)
        {
            // PortraitState None gives a narration layout: default paper, no name plate, name and
            // content cleared, and the words shown in the effect text. Other states tint the paper
            // and plate by type and show the speaker name and the words in the content text. Every
            // element is null-checked, so the prefab may leave any of them unassigned.
            if (scene.PortraitState == PortraitState.None)
            {
                if (this.talkPaperImage != null)
                {
                    this.talkPaperImage.sprite = this.talkPaperSpriteDefault;
                }

                if (this.nameBaseImage != null)
                {
                    this.nameBaseImage.gameObject.SetActive(false);
                }

                if (this.speakerNameText != null)
                {
                    this.speakerNameText.text = string.Empty;
                }

                if (this.speakerContentText != null)
                {
                    this.speakerContentText.text = string.Empty;
                }

                if (this.effectText != null)
                {
                    this.effectText.text = this.GetDisplayWords(scene);
                }
            }
            else
            {
                if (this.talkPaperImage != null)
                {
                    this.talkPaperImage.sprite =
                            scene.TalkAreaType == TalkAreaType.Friend ? this.talkPaperSpriteFriend :
                            scene.TalkAreaType == TalkAreaType.Enemy ? this.talkPaperSpriteEnemy : this.talkPaperSpriteDefault;
                }

                if (this.nameBaseImage != null)
                {
                    this.nameBaseImage.gameObject.SetActive(true);
                    this.nameBaseImage.color =
                        scene.TalkAreaType == TalkAreaType.Friend ? FriendNameBaseColor :
                        scene.TalkAreaType == TalkAreaType.Enemy ? EnemyNameBaseColor : DefaultNameBaseColor;
                }

                if (this.speakerNameText != null)
                {
                    this.speakerNameText.text = scene.SpeakerName;
                }

                if (this.effectText != null)
                {
                    this.effectText.text = string.Empty;
                }

                if (this.speakerContentText != null)
                {
                    this.speakerContentText.text = this.GetDisplayWords(scene);
                }
            }
        }

        private void SetTextAreaShadow(bool show)
        {
            if (this.textAreaShadow != null)
            {
                this.textAreaShadow.enabled = show;
            }
        }

        private string GetDisplayWords(ScenarioWordsData scene)
        {
            string displayWords = scene.words;
            // Scene words hold line breaks as the two characters backslash and n; they become real
            // newlines before the placeholder is filled.
            displayWords = displayWords.Replace("\\n", "\n");
            displayWords = displayWords.Replace(KeyWordUserName, this.GetUserName());
            return displayWords;
        }

        private string GetUserName()
        {
            // While a user still needs to be created, the name comes from the tutorial status
            // storage; otherwise it comes from the user info cache. A blank name or missing info
            // gives an empty string, so the placeholder is simply removed.
            if (CreateUserUI.IsNeedCreateUser())
            {
                var tutorialStatusData = TutorialStatusStorage.Instance.GetTutorialStatusData();
                var userName = tutorialStatusData.userName;
                if (userName.IsNullOrWhiteSpace())
                {
                    Debug.Log("UserInfo is empty");
                    return string.Empty;
                }
                return userName;
            }
            else
            {
                var userInfo = UserInfoCache.Instance.SafeGet();
                if (userInfo.IsEmpty)
                {
                    Debug.Log("UserInfo is empty");
                    return string.Empty;
                }
                return userInfo.Get().userInfo.userName;
            }
        }
    }
}
