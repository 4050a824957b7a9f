/*
 * Shows one reward entry in the battle result reward list and handles its effects and input. Init
 * must run first: it builds the icon, picks the start animator flag (EffectCard for cards,
 * EffectItem otherwise), and sets the name and name-bar color. For cards it also wires the
 * long-press detail popup and the NEW badge. The start, long-press and shown callbacks are
 * delegates that default to GlobalEvent.EmptyEvent, so they can be invoked before anything is set.
 * AllowNext goes back to false on each Init, and OnAllowNext turns it on.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input.Single;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Treasure;
using Belretec.Treasure.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    /// <summary>
    /// バトルリザルト報酬一覧ノード.
    /// </summary>
    public class BattleRewardNode : EventResponder
    {
        [SerializeField]
        private Image newImage;

        [SerializeField]
        private Image nameBar;

        [SerializeField]
        private Text nameLabel;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private TreasureImageBuilder builder;

        /// <summary>
        /// Copied from the reward in Init. It also decides which card detail popup a long press
        /// opens.
        /// </summary>
        private bool inPresent;

        /// <summary>
        /// Stays the empty event until Init assigns an animator flag setter, so runStartEffect
        /// before Init does nothing.
        /// </summary>
        private System.Action startAction = GlobalEvent.EmptyEvent;

        private System.Action longTapAction = GlobalEvent.EmptyEvent;

        private System.Action shownAction = GlobalEvent.EmptyEvent;

        /// <summary>
        /// プレゼント受け取りならtrue.
        /// </summary>
        public bool InPresent
        {
            get
            {
                return inPresent;
            }
        }

        /// <summary>
        /// 次へ進むことが可能かどうか.
        /// </summary>
        public bool AllowNext
        {
            get; protected set;
        }

        /// <summary>
        /// スタート時のエフェクトを再生する.
        /// </summary>
        public void runStartEffect()
        {
            startAction.SafeCall();
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="treasure"> 報酬内容 </param>
        public BattleRewardNode Init(RewardTreasureInfo treasure)
        {
            // Reset on every Init, so a reused node cannot let the result advance until
            // OnAllowNext is called again.
            AllowNext = false;

            // Cards are built as the whole card image from their card id, and all other rewards go
            // through the generic Build.
            if (treasure.reward.IsCard)
            {
                builder.BuildForWholeCard(treasure.reward.cardDetail.cardId);
                InitByCardId(treasure);
            }
            else
            {
                builder.Build(treasure.reward);
                // Non-card rewards set no long-press action, so a reused node keeps its earlier
                // action or the empty default.
                startAction = () => animator.SetBool("EffectItem", true);
            }
            // Read after building, so the builder already holds this reward's name.
            nameLabel.text = builder.GetDisplayName();
            SetNameColor(treasure);
            inPresent = treasure.inPresent;

            return this;
        }

        private void InitByCardId(RewardTreasureInfo treasure)
        {
            var cardId = treasure.reward.cardDetail.cardId;
            // Present rewards open the detail by card id, and other rewards open it from
            // treasure.ownedCardInfo. Both open in this node's scene and then play the OK sound.
            SetLongTapAction(() =>
            {
                if (treasure.inPresent)
                {
                    CardDetailUI.OpenByCardIdForReward(cardId, gameObject.scene);
                }
                else
                {
                    CardDetailUI.OpenByOwnedCardInfo(treasure.ownedCardInfo, gameObject.scene);
                }
                SoundConst.OKSEPath.Play();
            });
            startAction = () => animator.SetBool("EffectCard", true);

            // The NEW check must run before the id is added to the backed-up encyclopedia on the
            // next line; in the reverse order every card would look known. A second node with the
            // same card id in one result therefore shows no badge.
            newImage.gameObject.SetActive(IsNewCard(cardId));
            BattleResultRepository.Instance.newCardDetector.AddToBackupedEncyclopedia(cardId);
        }

        /// <summary>
        /// 長押しが発生した時のアクションを設定.
        /// </summary>
        /// <param name="action"> 設定するアクション </param>
        public void SetLongTapAction(System.Action action)
        {
            // Null becomes the empty event, so OnLongPress can invoke the action without a null
            // check.
            longTapAction = action ?? GlobalEvent.EmptyEvent;
        }

        /// <summary>
        /// 表示演出終了時のアクションを設定.
        /// </summary>
        /// <param name="action"> 表示演出終了時のアクション </param>
        public void SetShownAction(System.Action action)
        {
            shownAction = action ?? GlobalEvent.EmptyEvent;
        }

        /// <summary>
        /// 長押し.
        /// </summary>
        protected override void OnLongPress()
        {
            longTapAction.Invoke();
        }

        /// <summary>
        /// 次へ進むことを許可する.
        /// </summary>
        public void OnAllowNext()
        {
            AllowNext = true;
        }

        /// <summary>
        /// 演出終了時.
        /// </summary>
        public void OnShowAnimationFinished()
        {
            shownAction.Invoke();
        }

        private bool IsNewCard(long cardId)
        {
            // A card counts as new when it is absent from the detector's backed-up encyclopedia.
            return !BattleResultRepository.Instance.newCardDetector.ExistsInBackupedEncyclopedia(cardId);
        }

        private void SetNameColor(ITreasureIconOwner owner)
        {
            // Only the main color is applied; the sub color is ignored, and a missing name bar is
            // skipped.
            TreasureUtility.ApplyColor(owner, (mainColor, subColor) => {
                if (nameBar != null)
                {
                    nameBar.color = mainColor;
                }
            });
        }
    }
}
