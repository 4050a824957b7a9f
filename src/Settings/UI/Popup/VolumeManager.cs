/*
 * Binds one volume slider, mute button and percentage label to the stored setting for a single
 * sound type (BGM, SE or Voice). Start loads the stored value into the slider and the sound
 * manager and subscribes to changes. Dragging writes the new volume and clears the mute flag,
 * while the mute button toggles the flag and shows 0 without overwriting the stored volume. On
 * slider release, the SE row plays a tap sound and the Voice row plays a random battle line from
 * the player's owned cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;


namespace Belretec.Settings.UI.Popup
{
    public class VolumeManager : MonoBehaviour
    {
        [SerializeField]
        private SoundType type = SoundType.BGM;

        [SerializeField]
        private VolumeSlider slider;

        [SerializeField]
        private ButtonEventTrigger muteButton;

        [SerializeField]
        private Image muteButtonImage;

        [SerializeField]
        private Sprite muteOnSprite;

        [SerializeField]
        private Sprite muteOffSprite;

        [SerializeField]
        private Text percentageText;

        private List<TalkData> talkDataList;

        private Option<CriAtomExPlayback> playingAudio = Option<CriAtomExPlayback>.None();

        public void Start()
        {
            // Assigned before the value-changed listener is added, so loading the setting does not
            // run ApplyVolume and clear a stored mute.
            slider.value = type switch
            {
                SoundType.BGM => LocalSetting.BGMIsMuting ? 0 : LocalSetting.BGMVolume,
                SoundType.SE => LocalSetting.SEIsMuting ? 0 : LocalSetting.SEVolume,
                _ => LocalSetting.VoiceIsMuting ? 0 : LocalSetting.VoiceVolume
            };
            // Pushes the shown volume (0 while muted) to the sound manager on open, so playback
            // matches the slider before the user touches it.
            OneSceneSingletonMonoBehaviour<SoundManager>.Instance.SetVolume(type, slider.value);
            // The label floors the percentage: 0.456 shows as 45%.
            percentageText.text = "{0}%".Fmt(Mathf.FloorToInt(slider.value * 100));
            UpdateMuteButton();
            // Existing listeners are cleared first so this handler is attached only once.
            muteButton.onClick.RemoveAllListeners();
            muteButton.onClick.AddListener(OnMuteButtonChanged);
            slider.onValueChanged.AddListener(OnSliderValueChanged);
            slider.onPointerUp += OnPointerUp;
            InitRandomVoicePlayer();
        }

        private void OnSliderValueChanged(float value)
        {
            ApplyVolume(value);
            // Runs after ApplyVolume has cleared the mute flag, so any drag shows the button as
            // unmuted.
            UpdateMuteButton();
        }

        private void OnPointerUp(float value)
        {
            // BGM has no preview on release.
            if (type == SoundType.Voice)
            {
                PlayRandomVoice();
                return;
            }
            if (type == SoundType.SE)
            {
                Belretec.Constants.SoundConst.TapEnabledButtonSEPath.Play();
                return;
            }
        }

        private void OnMuteButtonChanged()
        {
            bool isMuting = false;
            switch (type)
            {
                case SoundType.BGM:
                    LocalSetting.BGMIsMuting = !LocalSetting.BGMIsMuting;
                    isMuting = LocalSetting.BGMIsMuting;
                    break;
                case SoundType.SE:
                    LocalSetting.SEIsMuting = !LocalSetting.SEIsMuting;
                    isMuting = LocalSetting.SEIsMuting;
                    break;
                case SoundType.Voice:
                    LocalSetting.VoiceIsMuting = !LocalSetting.VoiceIsMuting;
                    isMuting = LocalSetting.VoiceIsMuting;
                    break;
            }
            // Listeners are removed while the slider is set, so this programmatic change skips
            // ApplyVolume, which would save 0 as the volume and clear the mute flag just toggled.
            slider.onValueChanged.RemoveAllListeners();
            // The stored volume stays untouched while muted: with BGMVolume 0.7, muting shows 0
            // and 0%, and unmuting restores 0.7 and 70%.
            slider.value = !isMuting ? type switch
            {
                SoundType.BGM => LocalSetting.BGMVolume,
                SoundType.SE => LocalSetting.SEVolume,
                _ => LocalSetting.VoiceVolume
            } : 0;
            OneSceneSingletonMonoBehaviour<SoundManager>.Instance.SetVolume(type, slider.value);
            percentageText.text = "{0}%".Fmt(Mathf.FloorToInt(slider.value * 100));
            slider.onValueChanged.AddListener(OnSliderValueChanged);
            UpdateMuteButton();
        }

        private void ApplyVolume(float value)
        {
            OneSceneSingletonMonoBehaviour<SoundManager>.Instance.SetVolume(type, value);
            percentageText.text = "{0}%".Fmt(Mathf.FloorToInt(value * 100));
            // Any slider movement, including one to 0, saves the value and turns muting off for
            // this type.
            switch (type)
            {
                case SoundType.BGM:
                    LocalSetting.BGMVolume = value;
                    LocalSetting.BGMIsMuting = false;
                    break;
                case SoundType.SE:
                    LocalSetting.SEVolume = value;
                    LocalSetting.SEIsMuting = false;
                    break;
                case SoundType.Voice:
                    LocalSetting.VoiceVolume = value;
                    LocalSetting.VoiceIsMuting = false;
                    break;
            }
        }

        private void UpdateMuteButton()
        {
            var isMuting = type switch
            {
                SoundType.BGM => LocalSetting.BGMIsMuting,
                SoundType.SE => LocalSetting.SEIsMuting,
                _ => LocalSetting.VoiceIsMuting
            };
            muteButtonImage.sprite = !isMuting ? muteOffSprite : muteOnSprite;
        }

        private void InitRandomVoicePlayer()
        {
            if (type != SoundType.Voice)
            {
                return;
            }
            // If the owned-card cache yields nothing, talkDataList stays null and PlayRandomVoice
            // does nothing.
            var ownedCardsOption = OwnedCardsCache.Instance.SafeGetAll();
            if (ownedCardsOption.IsEmpty)
            {
                Debug.LogWarning("OwnedCards is empty");
                return;
            }
            List<OwnedCardInfo> ownedCards = ownedCardsOption.Get();
            var cardIdList = new List<long>();
            ownedCards.ForEach(ownedCardInfo => cardIdList.Add(ownedCardInfo.cardId));
            List<Situation> situationList = new()
            {
                Situation.BattleTurnStart,
                Situation.BattleTurnEnd
            };
            var tsr = TalkStorage.Search(cardIdList, situationList);
            // Collects the lines for both battle situations across all matching captains into one
            // list.
            talkDataList = situationList.SelectMany(situation => tsr.GetDataListByAllCaptains(situation)).ToList();
        }

        private void PlayRandomVoice()
        {
            if (talkDataList.IsNullOrEmpty())
            {
                return;
            }
            // Random.Range with integer bounds excludes the upper bound, so the index runs from 0
            // to Count - 1.
            var random = talkDataList[UnityEngine.Random.Range(0, talkDataList.Count)];
            // Any previous preview is stopped first so voice lines do not overlap.
            playingAudio.Foreach(audio =>
            {
                OneSceneSingletonMonoBehaviour<SoundManager>.Instance.Stop(audio);
            });
            playingAudio = random.Sound.Play();
        }
    }
}
