/*
 * Voice playback test screen. Start waits for the independent singleton scene, then fills the
 * situation and card dropdowns and records which id each option index stands for. Play looks up
 * talk entries for the selected card and situation, plays a random one and lists all of them in
 * pathDrop. Later calls replay the entry picked in pathDrop until SetResetFlag asks for a new
 * search.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.Test
{
    public class VoiceTestRoot : MonoBehaviour
    {
        [SerializeField] private Dropdown situations = null;
        [SerializeField] private Dropdown cards = null;
        [SerializeField] private Dropdown pathDrop = null;
        [SerializeField] private Text soundPath = null;
        [SerializeField] private Text fileCountPath = null;

        /// <summary>
        /// Maps a card option index to its card id; indices line up because the options are cleared
        /// and then added in this same order.
        /// </summary>
        private Dictionary<int, long> cardDictionary = null;
        private Dictionary<int, int> situationDictinoary = null;

        private List<TalkData> talkDataList = null;

        /// <summary>
        /// Starts true, so the first Play always searches; Play clears it and SetResetFlag sets it
        /// again.
        /// </summary>
        private bool needReset = true;

        public void SetResetFlag()
        {
            needReset = true;
        }

        private IEnumerator Start()
        {
            yield return SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait();

            situationDictinoary = new Dictionary<int, int>();
            situations.ClearOptions();
            SituationStorage.Instance.GetAll().ForEach(data =>
            {
                situations.options.Add(new Dropdown.OptionData(data.note));
                situationDictinoary.Add(situations.options.Count - 1, (int)data.id);
            });

            // Moving to index 1 and back to 0 pushes a value change, so the dropdown refreshes its
            // caption after its options were replaced directly.
            situations.value = 1;
            situations.value = 0;

            cardDictionary = new Dictionary<int, long>();
            cards.ClearOptions();
            // Cards are listed in key order, each labelled "id - hero main name - file", with an
            // empty name when the card has no hero data.
            CardStorage.Instance.GetAllDataDictionary()
                .OrderBy(pair => pair.Key)
                .Select(pair => pair.Value)
                .ToList()
                .ForEach(data =>
                {
                    cards.options.Add(
                        new Dropdown.OptionData(
                            data.id + " - "
                            + data.HeroData.Map(h => h.mainName).GetOrElse(string.Empty)  + " - "
                            + data.file
                            ));
                    cardDictionary.Add(cards.options.Count - 1, data.id);
                });

            cards.value = 1;
            cards.value = 0;
        }

        public void Play()
        {
            // Replay path: plays the entry chosen in pathDrop from the last search without
            // searching again.
            if (!needReset)
            {
                PlayVoice(talkDataList[pathDrop.value].Sound);
                return;
            }
            needReset = false;

            var cardId = cardDictionary[cards.value];
            var situation = (Situation)situationDictinoary[situations.value];
            var searchResult = TalkStorage.Search(cardId, situation, null);
            talkDataList = searchResult.GetDataListByCardId(cardId, situation);

            // When nothing is found, the message replaces the path text and pathDrop is emptied,
            // while fileCountPath keeps its old value.
            if (talkDataList.Empty())
            {
                soundPath.text = "cannot find data from database";
                pathDrop.ClearOptions();
                return;
            }
            // The int overload of Range excludes the upper bound, so with 3 entries the index is
            // 0, 1 or 2.
            var random = UnityEngine.Random.Range(0, talkDataList.Count);
            var data = talkDataList[random];
            fileCountPath.text = "FileCount: " + talkDataList.Count;
            var path = data.Sound;

            PlayVoice(path);
            pathDrop.ClearOptions();
            talkDataList.ForEach(p =>
            {
                pathDrop.options.Add(new Dropdown.OptionData($"{p.Sound.CueSheet} : {p.Sound.CueName}"));
            });
            // Assigning 0 when the value is already 0 changes nothing, so the caption is refreshed
            // by hand; either way pathDrop shows the first entry, which need not be the one just
            // played.
            if (pathDrop.value == 0)
            {
                pathDrop.RefreshShownValue();
            }
            else
            {
                pathDrop.value = 0;
            }
        }
        /// <summary>
        /// Shows the cue sheet and cue name in soundPath, then plays the sound.
        /// </summary>
        private void PlayVoice(ISoundPlayable sound)
        {
            soundPath.text = $"{sound.CueSheet}:{sound.CueName}";
            sound.Play();
        }
    }
}
