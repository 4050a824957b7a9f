/*
 * Shared state of the evolution screen, held as observable values: status, selected card id,
 * selected card info and action type. Init resets them. On its first call only, it also attaches a
 * handler: setting the selected id looks the card up in the owned card cache, derives the action
 * type and then publishes the card. Responders write the id, while the scroll builders and the
 * root listen to the card.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Utils;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using OwnedCardsCache = Belretec.Common.Cache.BaseCache<Belretec.Common.Cache.OwnedCardsCache, Belretec.Network.API.Models.Responses.OwnedCardsResponseInfo>;

namespace Belretec.Card.UI.Evolution
{
    /// <summary>
    /// 進化座の変数を管理するクラス。
    /// 初期化でフィールドを初期化しているので
    /// SceneMasterを持つクラスの処理が終わったあとによばれるようにロード順注意。
    /// </summary>
    public class EvolutionUIVariables : MonoBehaviour
    {
        /// <summary>
        /// 現在の進化のステータス。
        /// </summary>
        public VariableWithChangingEvent<SelectingEvolutionStatus> EvolutionStatus => evolutionStatus;

        private VariableWithChangingEvent<SelectingEvolutionStatus> evolutionStatus = new VariableWithChangingEvent<SelectingEvolutionStatus>();

        /// <summary>
        /// 選択しているOwnedCardの情報。（もとネーミングを読み取り専用）
        /// </summary>
        public VariableWithChangingEvent<long?> SelectedOwnedCardId => selectedOwnedCardId;

        private VariableWithChangingEvent<long?> selectedOwnedCardId = new VariableWithChangingEvent<long?>();

        /// <summary>
        /// 選択しているカードのOwnedCardInfo
        /// </summary>
        public ReadOnlyVariableWithChangingEvent<OwnedCardInfo> SelectedOwnedCard
        {
            get
            {
                if (readOnlySelectedOwnedCard == null)
                {
                    // Created on first access and then reused, so all readers share one read-only
                    // view over selectedOwnedCard.
                    readOnlySelectedOwnedCard = new ReadOnlyVariableWithChangingEvent<OwnedCardInfo>(selectedOwnedCard);
                }

                return readOnlySelectedOwnedCard;
                
            }

        }

        private ReadOnlyVariableWithChangingEvent<OwnedCardInfo> readOnlySelectedOwnedCard;
        private VariableWithChangingEvent<OwnedCardInfo> selectedOwnedCard = new VariableWithChangingEvent<OwnedCardInfo>();

        /// <summary>
        /// 進化の種類。
        /// </summary>
        public VariableWithChangingEvent<EvolutionActionType> EvolutionType => evolutionType;

        private VariableWithChangingEvent<EvolutionActionType> evolutionType = new VariableWithChangingEvent<EvolutionActionType>();

        /// <summary>
        /// イベントハンドラを登録済みか？
        /// </summary>
        private bool isEventHandlerAdded;

        /// <summary>
        /// 変数を初期化する。。
        /// </summary>
        public void Init()
        {
            evolutionStatus.SetValue(SelectingEvolutionStatus.Available);

            selectedOwnedCardId.SetValue(null);
            selectedOwnedCard.SetValue(null);

            evolutionType.SetValue(EvolutionActionType.Unavailable);

            // Init runs again on each restart; the flag keeps the handler from being attached
            // twice, which would repeat every lookup and event.
            if (!isEventHandlerAdded)
            {
                selectedOwnedCardId.Changing += ownedCardId =>
                {
                    // A null id changes nothing here; the card and type are reset only by Init. An
                    // id missing from the cache also leaves the previous values in place.
                    if (ownedCardId.HasValue)
                    {
                        OwnedCardsCache.Instance.SafeGetById(ownedCardId.Value).Foreach(ownedCard =>
                        {
                            // The type is set before the card, so listeners of SelectedOwnedCard
                            // already see the action type for the new card.
                            CheckEvolutionType(ownedCard);
                            selectedOwnedCard.SetValue(ownedCard);
                        });
                    }
                };

                isEventHandlerAdded = true;
            }
        }

        /// <summary>
        /// OwnerCardInfoから進化の種類を確認
        /// </summary>
        private void CheckEvolutionType(OwnedCardInfo ownedCard)
        {
            // Evolution wins when both actions are possible. Limit break is chosen only when no
            // evolved state exists, and Unavailable when neither state exists.
            if (ownedCard.EvolvedStateExists)
            {
                evolutionType.SetValue(EvolutionActionType.Evolution);
                return;
            }
            
            if (ownedCard.NextLimitBreakStateExists)
            {
                evolutionType.SetValue(EvolutionActionType.LimitBreak);
                return;
            }

            evolutionType.SetValue(EvolutionActionType.Unavailable);
        }
    }
}
