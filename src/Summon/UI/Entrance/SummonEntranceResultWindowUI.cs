/*
 * Shows the summon result. ShowWindow parks the card container under a start anchor, sets up the
 * buttons and up to twelve cards, and writes how many more summons can be made, naming the ticket
 * when the cost is an item. When a reward went to the present box it moves that text up. It then
 * reparents the cards to the end anchor so the auto mover slides them in. The one-more button
 * summons again with the same model through the entrance root's current child, and OK closes that
 * child.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI.Input;
using Belretec.Network.API.Models;
using Belretec.Summon.UI.Effect;
using Belretec.Summon.UI.Models;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceResultWindowUI : MonoBehaviour
    {
        const int CanShowOneLine = 6; //カードを1行に何枚表示できるか
        const string ImageDir = "Textures/Summon/Entrance/PlayButton/ButtonRe";

        static readonly Vector3 MessageLocalPosition = Vector3.zero;
        /// <summary>
        /// Used when the present box message is shown, lifting the count text 25 units.
        /// </summary>
        static readonly Vector3 MessageLocalPositionOfPresent = new Vector3(0,25,0);

        static readonly string BeltText = "あと<color=#FF9800FF>{0}回</color>召喚を行うことができます";
        /// <summary>
        /// {1} is the ticket name and {0} the count, so the name leads the sentence while the count
        /// keeps the same index as in BeltText.
        /// </summary>
        static readonly string BeltTextWhenTicket = "{1}では、" + BeltText;

        [SerializeField] RectTransform resultWindowTransform;

        [SerializeField] ButtonEventTrigger okButton;
        [SerializeField] ButtonEventTrigger oneMoreButton;

        [SerializeField] Image oneMoreButtonImage;
        [SerializeField] Text costText;

        [SerializeField] GameObject beltObject;
        [SerializeField] Text beltText;
        [SerializeField] Text presentBoxMessage;

        [SerializeField] GameObject upperList;
        [SerializeField] List<ResultThumbnailBuilder> upperCardBuilderList;
        [SerializeField] GameObject lowerList;
        [SerializeField] List<ResultThumbnailBuilder> lowerCardBuilderList;

        [SerializeField] RectTransformAutoMover cardsParent;
        [SerializeField] RectTransform cardsFrom;
        [SerializeField] RectTransform cardsTo;

        public void Init()
        {
            cardsParent.Init(0.2f, 0.0625f);
        }

        public void ShowWindow(GachaModel gachaModel, List<RewardTreasureInfo> summonedRewardInfo)
        {
            // Keeping the world position and then zeroing the local one places the cards exactly
            // on cardsFrom before the window appears.
            cardsParent.transform.SetParent(cardsFrom, worldPositionStays:true);
            cardsParent.transform.localPosition = Vector3.zero;
            
            gameObject.SetActive(true);
            InitButtons(gachaModel);
            InitCard(summonedRewardInfo);
            if (gachaModel.treasureType == (int)TreasureEnum.Item)
            {
               var  itemOpt = OwnedItemsCache.Instance.GetById(gachaModel.itemType);
               // Falls back to a generic ticket label when the item is not in the owned items
               // cache.
               var ticketName = itemOpt.Map(item => item.Name).GetOrElse("召喚券");
               beltText.text = BeltTextWhenTicket.Fmt(gachaModel.GetBuyableCount(), ticketName);
            }
            else
            {
                beltText.text = BeltText.Fmt(gachaModel.GetBuyableCount());
            }

            // The present message shows when any reward has inPresent set.
            var isPresent = (summonedRewardInfo.Find(reward => reward.inPresent) != null);
            presentBoxMessage.enabled = isPresent;
            beltText.transform.localPosition = isPresent ? MessageLocalPositionOfPresent : MessageLocalPosition;

            // Reparenting with the world position kept leaves the cards where they are on screen,
            // now offset from cardsTo; a destination of zero lets the mover carry them from
            // cardsFrom to cardsTo.
            cardsParent.transform.SetParent(cardsTo, worldPositionStays:true);
            cardsParent.SetPositionDestination(Vector3.zero);
        }

        public void HideWindow()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// ボタンを初期化する。呼び出せるのはShowWindow時のみ
        /// </summary>
        protected void InitButtons(GachaModel gachaModel)
        {
            var treasureType = (TreasureEnum) (gachaModel.treasureType);
            oneMoreButtonImage.LoadOrBlankFromResources(ButtonImagePath(treasureType));
            costText.text = gachaModel.cost.ToString();

            // For tickets the button turns off once GetBuyableCount is zero or below; for gems and
            // gold it is always enabled here.
            if (treasureType == TreasureEnum.Item)
            {
                if (gachaModel.GetBuyableCount() > 0)
                {
                    oneMoreButton.SetEnabledState();
                }
                else
                {
                    oneMoreButton.SetDisabledState();
                }
            }
            else
            {
                oneMoreButton.SetEnabledState();
            }

            //一回引くボタン
            oneMoreButton.onClick.RemoveAllListeners();
            // The lambda captures gachaModel, so one more summon uses the same model shown in this
            // result.
            oneMoreButton.onClick.AddListener(() =>
            {
                SummonEntranceRoot.Instance.CurrentChild.PlayGacha(gachaModel);
            });

            //こちらへボタン
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(() =>
            {
            //ガチャエントランスに戻る
            SummonEntranceRoot.Instance.CurrentChild.Close();
            });
        }

        /// <summary>
        /// 引いたカードを表示する
        /// </summary>
        void InitCard(List<RewardTreasureInfo> gachaRewardList)
        {
            var total = gachaRewardList.Count;
            Debug.Assert(total <= 12);
            
            // Every slot is hidden first, so cards from an earlier result don't stay visible.
            upperCardBuilderList.ForEach(it => it.gameObject.SetActive(false));
            lowerCardBuilderList.ForEach(it => it.gameObject.SetActive(false));

            // Up to six cards fit in the upper row alone; e.g. 5 cards fill upper slots 0 to 4.
            if (total <= CanShowOneLine)
            {
                upperList.SetActive(true);
                for (var i = 0; i < gachaRewardList.Count; i++)
                {
                    upperCardBuilderList[i].gameObject.SetActive(true);
                    upperCardBuilderList[i].SetGachaReward(gachaRewardList[i]);
                }
                lowerList.gameObject.SetActive(false);
            }
            else
            {
                // Beyond six, the odd card goes below: e.g. 11 cards give 5 upper and 6 lower,
                // with the lower row taking list entries 5 to 10.
                var upperCount = total / 2;
                var lowerCount = total - upperCount;

                //上下均等に表示
                upperList.SetActive(true);
                for (var i = 0; i < upperCount; i++)
                {
                    upperCardBuilderList[i].gameObject.SetActive(true);
                    upperCardBuilderList[i].SetGachaReward(gachaRewardList[i]);
                }

                lowerList.SetActive(true);
                for (var i = 0; i < lowerCount; i++)
                {
                    lowerCardBuilderList[i].gameObject.SetActive(true);
                    lowerCardBuilderList[i].SetGachaReward(gachaRewardList[i + upperCount]);
                }
            }
        }

        /// <summary>
        /// 召喚ボタンの画像のResources上のパスを取得する
        /// </summary>
        static string ButtonImagePath(TreasureEnum treasureType)
        {
            // Any treasure type other than gem, gold or item gets an empty path.
            switch(treasureType) {
                case TreasureEnum.Gem:
                    return ImageDir + "Gem";
                case TreasureEnum.Gold:
                    return ImageDir + "Coin";
                case TreasureEnum.Item:
                    return ImageDir + "Ticket";
                default:
                    return string.Empty;
            }
        }
    }
}
