/*
 * Configures one play button from the entrance model, choosing its gacha by the gachaId set on the
 * component. Build wires the responder, enables or disables the button, and fills in the cost
 * text, the ticket icon and the count badge. Three cache overwrite events only raise needUpdate,
 * and Update then redraws the badge at most once per frame. Listeners are added on the first Build
 * and removed in OnDestroy.
 */
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.UI.Models;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Parts
{
    public class PlayGachaButtonBuilder : MonoBehaviour
    {
        [SerializeField] private PlayGachaButtonResponder responder;
        [SerializeField] private Text costText;
        /// <summary>
        /// Set in the inspector; it selects which gacha model from the entrance model this button
        /// represents.
        /// </summary>
        [SerializeField] private long gachaId;
        [SerializeField] private SummonTicketIconBuilder ticketIconBuilder;
        /// <summary>
        /// When false, SetBadge returns immediately and no badge is ever created.
        /// </summary>
        [SerializeField] private bool needBadge = true;

        private Badge badge;
        private GachaModel gachaModel;
        private Badge badgePrefab;
        /// <summary>
        /// Guards against subscribing or unsubscribing twice.
        /// </summary>
        private bool eventListenersAdded;
        private bool needUpdate;

        public void Build(GachaEntranceModel gachaEntranceModel, Badge badgePrefab)
        {
            // Listeners are registered before the lookup, so they stay attached even when the
            // gacha is not found.
            AddEventListeners();
            this.badgePrefab = badgePrefab;

            // Flattens the gacha models of every category and takes the first one whose gachaId
            // matches.
            var gachaModelOption = gachaEntranceModel.categoryList
                .Select(category => category.summaryModel)
                .SelectMany(summry => summry.gachaModels)
                .FirstOpt(model => model.gachaId == gachaId);

            // On a miss the method logs and stops, leaving gachaModel as it was; if it is still
            // null, Update skips badge work.
            if (gachaModelOption.IsEmpty)
            {
                Debug.LogError("cannot find gacha model in gacha entrance model: gachaId={0}".Fmt(gachaId));
                return;
            }

            gachaModel = gachaModelOption.Get();

            if (responder == null)
            {
                // Falls back to a responder on the same GameObject when none was assigned.
                responder = GetComponent<PlayGachaButtonResponder>();
            }
            if (responder != null)
            {
                responder.SetGachaModel(gachaModel);
            }

            // チケット召喚かつ残り回数が0回の場合はボタンを無効化する。
            if (gachaModel.treasureType == (int)Common.Enum.TreasureEnum.Item &&
                gachaModel.itemType != 221 &&
                gachaModel.itemType != 222 &&
                !gachaModel.CanBuy())
            {
                responder.SetDisabledState();
            }
            else
            {
                responder.SetEnabledState();
            }

            if (costText != null)
            {
                // The cost is shown as a plain integer with no grouping.
                costText.text = gachaModel.cost.ToString();
            }

            if (ticketIconBuilder != null)
            {
                ticketIconBuilder.Init(gachaModel);
            }

            SetBadge(gachaModel, this.badgePrefab);
        }

        private void SetBadge(GachaModel gachaModel, Badge badgePrefab)
        {
            if (!needBadge)
            {
                return;
            }

            // A count of 0 or less hides any existing badge without destroying it, so it can be
            // reused. Otherwise the badge is created once under this button and given the count.
            var buyableCount = gachaModel.GetBuyableCount();
            if (buyableCount <= 0)
            {
                if (badge != null)
                {
                    badge.Builder.Hide();
                }
                return;
            }
            if (badge == null)
            {
                badge = Instantiate(badgePrefab);
                // Passing false keeps the prefab's local layout instead of its world position.
                badge.transform.SetParent(transform, false);
            }
            badge.Builder.SetCount(buyableCount);
        }

        private void OnDestroy()
        {
            RemoveEventListeners();
        }

        private void AddEventListeners()
        {
            if (eventListenersAdded)
            {
                return;
            }
            eventListenersAdded = true;
            // Handlers only set a flag, so a burst of overwrites costs one badge update.
            UserStatusCache.Instance.OnOverwrite += SetNeedUpdate;
            OwnedItemsCache.Instance.OnOverwrite += SetNeedUpdate;
            GachaStatusesCache.Instance.OnOverwrite += SetNeedUpdate;
        }

        private void RemoveEventListeners()
        {
            if (!eventListenersAdded)
            {
                return;
            }
            eventListenersAdded = false;
            UserStatusCache.Instance.OnOverwrite -= SetNeedUpdate;
            OwnedItemsCache.Instance.OnOverwrite -= SetNeedUpdate;
            GachaStatusesCache.Instance.OnOverwrite -= SetNeedUpdate;
        }

        private void SetNeedUpdate()
        {
            needUpdate = true;
        }

        /// <summary>
        /// Consumes needUpdate once per frame, however many events fired since the last frame.
        /// </summary>
        private void Update()
        {
            if (!needUpdate)
            {
                return;
            }
            needUpdate = false;
            if (gachaModel == null)
            {
                return;
            }

            SetBadge(gachaModel, badgePrefab);
        }
    }
}
