using System.Collections;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Login
{
    /// <summary>
    /// Root of the login bonus screen: receives today's bonus (or takes the one it is handed),
    /// shows the day's reward and then goes on to the home entrance with the home entrance's
    /// argument.
    /// </summary>
    public class LoginBonusUIRoot : UIPrefabRoot<LoginBonusUIRoot, LoginBonusUIChildRoot>, IPlaneUIStarter
    {
        private const int NormalState = 1;

        [SerializeField] private Text titleText = null;
        [SerializeField] private Text bodyText = null;
        [SerializeField] private Text rewardNameText = null;

        private bool isPrepared;

        /// <summary>
        /// The argument the home decider was given; null when the screen was handed its bonus.
        /// </summary>
        private object homeEntranceArgument;

        public override int DefaultState
        {
            get { return NormalState; }
        }

        public bool IsPrepared
        {
            get { return isPrepared; }
        }

        /// <summary>
        /// A day with no bonus in the storage, or a bonus that could not be received, goes
        /// straight on to the home entrance.
        /// </summary>
        private IEnumerator Start()
        {
            var uiArgument = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).Switcher.CurrentUIArgument;
            var info = (uiArgument as LoginBonusArgument)?.info;
            if (info == null)
            {
                homeEntranceArgument = uiArgument;
                yield return StartCoroutine(NetworkMaster.Instance.UserManager.ReceiveLoginBonus().CoComplete(result =>
                {
                    if (result.Success)
                    {
                        info = result.Result;
                    }
                }));
            }

            var reward = info == null ? Option<PresentBoxInfo>.None() : GetReward(info.day);
            reward.Foreach(present =>
            {
                titleText.text = present.title;
                bodyText.text = present.body;
                rewardNameText.text = present.GetName();
            });
            isPrepared = true;

            if (reward.IsEmpty)
            {
                GoToHomeEntrance();
            }
        }

        /// <summary>
        /// The day's reward as a present, with the card, tile and item parts that the storages
        /// hold for it.
        /// </summary>
        private static Option<PresentBoxInfo> GetReward(int day)
        {
            return LoginBonusStorage.Instance.GetDataBySequence(day).Map(loginBonus =>
            {
                var present = new PresentBoxInfo
                {
                    title = loginBonus.title,
                    body = loginBonus.body,
                    treasureType = loginBonus.TreasureType,
                    quantity = loginBonus.quantity,
                };
                LoginBonusCardStorage.Instance.GetDataByLoginBonusId(loginBonus.id).Foreach(card =>
                {
                    present.cardInfo = new PresentBoxCardInfo { cardId = card.cardId, exp = card.exp, rarityPoint = card.rarityPoint };
                });
                LoginBonusTileStorage.Instance.GetDataByLoginBonusId(loginBonus.id).Foreach(tile =>
                {
                    present.tileInfo = new PresentBoxTileInfo { tileId = tile.tileId };
                });
                LoginBonusItemStorage.Instance.GetDataByLoginBonusId(loginBonus.id).Foreach(item =>
                {
                    present.itemInfo = new PresentBoxItemInfo { itemType = item.itemType };
                });
                return present;
            });
        }

        public void GoToHomeEntrance()
        {
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).OpenUI(PlaneUIName.HomeEntrance, homeEntranceArgument);
        }

        protected override void SetChildRoot()
        {
            childDictionary.Add(NormalState, gameObject.AddComponent<LoginBonusUIChildRoot>());
        }
    }
}
