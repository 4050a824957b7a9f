/*
 * Coordinates the selection flow. Start builds the carousel from every stored tutorial card ID,
 * then sets SelectingIndex to the middle. Flicks step SelectingIndex by one, and the carousel
 * builder listens to it. OK on the selecting panel closes it, builds the confirmation for the
 * current card, and opens that panel once it is ready, with a loading mark in between. Cancel
 * reverses this. Confirm OK records the TutorialSummon tutorial state, hides the canvas, and then
 * invokes the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Home.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Title;

namespace Belretec.Tutorial.FirstCharacter
{
    /// <summary>
    /// 最初の仲間選択UI
    /// </summary>
    public class FirstCharacterUIRoot : TitleSingletonMonoBehaviour<FirstCharacterUIRoot>
    {
        /// <summary>
        /// Animator bool parameter that opens or closes both the selecting and confirmation panels.
        /// </summary>
        private const string OpenFlagFieldName = "IsOpen";

        [SerializeField] private FirstCharacterUICanvas      uiCanvas              = null;
        [SerializeField] private FirstCharacterUIBuilderSelecting      builderSelecting       = null;
        [SerializeField] private FirstCharacterUIBuilderConfirmation builderConfirmation  = null;
        [SerializeField] private Animator          animatorSelecting           = null;
        [SerializeField] private Animator          animatorConfirmation      = null;
        [SerializeField] private Animator          animatorLoadingMarkRotation = null;
        [SerializeField] private OpenCloseAnimatorOwner loadingMarkOwner = null;

        /// <summary>
        /// Logical index with no bounds; it may go negative or beyond the ID count. The builder and
        /// FixedIndex wrap it.
        /// </summary>
        private VariableWithChangingEvent<int> selectingIndex = new VariableWithChangingEvent<int>();
        public VariableWithChangingEvent<int> SelectingIndex => selectingIndex;

        /// <summary>
        /// Decrements the index and plays the select sound. It always returns true, so the flick
        /// responder locks after one step.
        /// </summary>
        public bool SelectLeftCard()
        {
            int index = selectingIndex.Value;
            selectingIndex.SetValue(index - 1);

            ISoundPlayableExtension.Play(Constants.SoundConst.SelectSEPath);

            return true;
        }

        public bool SelectRightCard()
        {
            int index = selectingIndex.Value;
            selectingIndex.SetValue(index + 1);

            ISoundPlayableExtension.Play(Constants.SoundConst.SelectSEPath);

            return true;
        }

        /// <summary>
        /// Returns -1 when no pooled card currently carries the selected index.
        /// </summary>
        private long SelectingTutorialFirstCardId
        {
            get
            {
                FirstCardRoot card         = builderSelecting.FirstCard(SelectingIndex.Value);
                long           CardId = card == null ? -1 : card.TutorialFirstCardId;
                return         CardId;
            }
        }

        public bool IsPrepared => builderSelecting.IsPrepared;

        /// <summary>
        /// Setting the middle index, for example 2 for 5 IDs, matches the builder's centre card.
        /// That fires the builder's handler, which picks the initial centre card and starts the
        /// carousel updating.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;

            // カードID選択生成
            List<long> tutorialFirstCardIds = TutorialFirstCardStorage.Instance.GetAll().Select(data => data.id).ToList();

            builderSelecting.Build(tutorialFirstCardIds);
            yield return null;

            selectingIndex.SetValue((tutorialFirstCardIds.Count - 1) / 2);
        }

        /// <summary>
        /// Stays null until Init; SafeCall is used when invoking it.
        /// </summary>
        private System.Action<int, long> callback = null;

        public void Init(System.Action<int, long> callback)
        {
            this.callback = callback;
        }

        public void ClickSelectingOKButton()
        {
            animatorSelecting.SetBool(OpenFlagFieldName, false);

            builderConfirmation.Build(SelectingTutorialFirstCardId);
            StartCoroutine(LateShowConfirmation());
        }

        private IEnumerator LateShowConfirmation()
        {
            ShowLoadingMark();
            while (!builderConfirmation.IsPrepared)
            {
                yield return null;
            }
            HideLoadingMark();
            animatorConfirmation.SetBool(OpenFlagFieldName, true);
            ISoundPlayableExtension.Play(Constants.SoundConst.MoveUISEPath);
        }

        public void ClickConfirmationOKButton()
        {
            TutorialStatusStorage.Instance.UpdateState(TutorialState.TutorialSummon);
            uiCanvas.Hide(() =>
            {
                // The reported index is 1-based after wrapping. For example, with 5 IDs a
                // SelectingIndex of -1 wraps to 4 and is reported as 5.
                callback.SafeCall(builderSelecting.FixedIndex(SelectingIndex.Value) + 1, SelectingTutorialFirstCardId);
            });
        }

        public void ClickConfirmationCancelButton()
        {
            animatorConfirmation.SetBool(OpenFlagFieldName, false);
            StartCoroutine(LateShowSelecting());
        }

        /// <summary>
        /// Waits each frame for the carousel to report prepared before reopening the selecting
        /// panel, with the loading mark shown meanwhile.
        /// </summary>
        private IEnumerator LateShowSelecting()
        {
            ShowLoadingMark();
            while (!builderSelecting.IsPrepared)
            {
                Debug.LogError(builderSelecting.IsPrepared);
                yield return null;
            }
            HideLoadingMark();
            animatorSelecting.SetBool(OpenFlagFieldName, true);
            ISoundPlayableExtension.Play(Constants.SoundConst.MoveUISEPath);
        }

        private void ShowLoadingMark()
        {
            loadingMarkOwner.Show(null);
            animatorLoadingMarkRotation.enabled = true;
        }

        /// <summary>
        /// The rotation animator is disabled only in the hide-completion callback, so the mark
        /// keeps spinning while it closes.
        /// </summary>
        private void HideLoadingMark()
        {
            loadingMarkOwner.Hide(() => 
            {
                animatorLoadingMarkRotation.enabled = false;
            });
        }
    }
}
