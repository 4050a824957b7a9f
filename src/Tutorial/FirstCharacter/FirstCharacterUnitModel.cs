/*
 * Shows the selected card's unit model while the confirmation panel is open. Each frame it checks
 * that both animators are in their "Open" state. When the confirmation's card ID differs from the
 * last one built, it rebuilds the model. Otherwise it hides the model and clears the stored ID, so
 * reopening always rebuilds. The build looks up the tutorial card data, initialises the model, and
 * plays a random CardDeckEntry voice line from the model's completion callback.
 */
using Elrezo;

using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models;

using UnityEngine;

namespace Belretec.Tutorial.FirstCharacter
{
    // 最初の仲間選択UI内で操作を受け付けられるユニット
    public class FirstCharacterUnitModel : MonoBehaviour
    {
        private const string ConfirmationOpenStateName = "Open";
        private const string RootOpenStateName = "Open";
        private const Situation VoiceSituation = Situation.CardDeckEntry;

        [SerializeField] private FirstCharacterUIBuilderConfirmation builderConfirmation = null;
        [SerializeField] private CardDetailUnitModel unitModel = null;
        [SerializeField] private Animator animatorConfirmation = null;
        [SerializeField] private Animator animatorRoot = null;

        /// <summary>
        /// Null means no model has been built for the current open period, which forces a rebuild
        /// on the next open frame.
        /// </summary>
        private long? tutorialFirstCardId;

        private void Update()
        {
            if (NeedToShow())
            {
                if (tutorialFirstCardId != builderConfirmation.TutorialFirstCardId)
                {
                    tutorialFirstCardId = builderConfirmation.TutorialFirstCardId;
                    Build();
                }
            }
            else
            {
                if (unitModel != null)
                {
                    unitModel.Hide();
                }
                tutorialFirstCardId = null;
            }
        }

        /// <summary>
        /// Reads layer 0 of both animators; both must be in a state named "Open".
        /// </summary>
        private bool NeedToShow()
        {
            var stateInfo = animatorConfirmation.GetCurrentAnimatorStateInfo(0);
            var rootStateInfo = animatorRoot.GetCurrentAnimatorStateInfo(0);
            return stateInfo.IsName(ConfirmationOpenStateName) && rootStateInfo.IsName(RootOpenStateName);
        }

        private void Build()
        {
            if(tutorialFirstCardId == null)
            {
                return;
            }
            var option = TutorialFirstCardStorage.Instance.GetDataById((long)tutorialFirstCardId);

            // ユニットモデルを作る
            SetUnitModel(option);
        }

        private void SetUnitModel(Option<TutorialFirstCardData> option)
        {
            if (option.IsEmpty)
            {
                return;
            }
            long cardId = option.Get().cardId;

            // The talk search runs before Init, and its result is read inside the callback.
            var tsr = TalkStorage.Search(cardId, VoiceSituation, null);

            // Visibility is checked again when the callback runs; if either panel has left its
            // open state, the model is hidden and no voice plays.
            unitModel.Init(cardId, DetailMode.Unselected, () =>
            {
                if (!NeedToShow())
                {
                    unitModel.Hide();
                    return;
                }
                var dataList = tsr.GetDataListByCardId(cardId, VoiceSituation);
                if (dataList.IsNullOrEmpty())
                {
                    return;
                }
                else
                {
                    // Random.Range with int arguments excludes the upper bound, so any entry of
                    // the list can be chosen.
                    ISoundPlayableExtension.Play(dataList[Random.Range(0, dataList.Count)].Sound);
                    return;
                }
            });
        }

        public void ClickUnitModel()
        {
            unitModel.StartRandomAnimation();
        }
    }
}
