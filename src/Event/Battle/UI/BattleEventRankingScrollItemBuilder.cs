/*
 * Fills one row of the ranking scroll view. Init receives the row id; on its first call only, it
 * wires the user-page and deck-detail buttons and creates the card thumbnail and league icon
 * builders. It then fetches the entry from the ranking root by index and passes it to build. build
 * writes the points, name, comment, first-card thumbnail, league icon and rank display, and stores
 * the entry in a field that the two button handlers read. Init can run again on the same builder,
 * and each run overwrites that field.
 */
using Elrezo;
using Belretec.Network;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Home;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Network.API.Models;
using Belretec.User;
using Belretec.MyPage;
using Belretec.Constants;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventRankingScrollItemBuilder : ScrollItemBuilder<BattleEventRankingScrollItem>
    {
        [SerializeField]
        private Text pointText = null;

        [SerializeField]
        private Text commentText = null;

        [SerializeField]
        private RectTransform cardParentTransform=null;

        [SerializeField]
        private RectTransform leagueIconParent = null;

        [SerializeField]
        private Text nameText = null;

        [SerializeField]
        private Image rankingImage = null;

        [SerializeField]
        Sprite sprite1st = null;

        [SerializeField]
        Sprite sprite2nd = null;

        [SerializeField]
        Sprite sprite3rd = null;

        [SerializeField]
        private Text rankingText = null;

        [SerializeField]
        private ScrollItemPartsButton deckDetailButton = null;

        [SerializeField]
        private ScrollItemPartsButton rankerPageButton = null;

        /// <summary>
        /// Remains null until build has run, and the button handlers return early while it is null.
        /// </summary>
        Belretec.Network.API.Models.BattleEventRankingUserInfo rankingUserInfo = null;


        /// <summary>
        /// For example, a point value of 1234 renders as the colored "1,234" followed by a size-30
        /// "pt".
        /// </summary>
        static readonly string PointFormat = "<color={0}>{1:#,0}</color><size=30>pt</size>";

        ThumbnailCardBuilder thumbnailCardBuilder;
        LeagueIconBuilder leagueIconBuilder;
        
        /// <summary>
        /// Guards the one-time setup in Init so that repeated Init calls neither add listeners
        /// again nor instantiate another thumbnail or league icon.
        /// </summary>
        private bool isInitialized = false;
        protected override void Init(long id)
        {
            if (!isInitialized)
            {
                // Listeners are cleared before adding, so the button carries a single OnUserClick
                // handler from this code.
                rankerPageButton.onClick.RemoveAllListeners();
                rankerPageButton.onClick
                    .AddListener(OnUserClick);
                rankerPageButton.SetScrollItem(scrollItem);

                deckDetailButton.onClick.RemoveAllListeners();
                deckDetailButton.onClick
                    .AddListener(OnDeckDetailClick);
                deckDetailButton.SetScrollItem(scrollItem);

                // カードのサムネ構築
                thumbnailCardBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(cardParentTransform);

                // リーグアイコン構築
                leagueIconBuilder = UserUIInstantiater.LeagueIcon(leagueIconParent);
                isInitialized = true;
            }

            Debug.Log("BattleEventRankingScrollItemBuilder: " + id);
            // Looks up the entry by the item's Id property, an index into the root's rankingList.
            // This local shadows the field, and build then assigns the field.
            Belretec.Network.API.Models.BattleEventRankingUserInfo rankingUserInfo = OneSceneSingletonMonoBehaviour<BattleEventRankingRoot>.Instance.GetRankingUserInfo(Id);

            build(rankingUserInfo);
        }


        protected void build(Belretec.Network.API.Models.BattleEventRankingUserInfo rankingUserInfo)
        {

            this.rankingUserInfo = rankingUserInfo;

            pointText.text = StringExtension.Fmt(PointFormat, TextColorConst.ColorDictinoary[TextColorEnum.HighlightingBlackBack].Hexadecimal, rankingUserInfo.point);
            UIUtility.SetOmittedText(nameText, rankingUserInfo.userName);
            UIUtility.SetOmittedText(commentText, rankingUserInfo.comment);

            // Only the first card of the entry is shown, so cards needs at least one element.
            thumbnailCardBuilder.SetThumbnailByCardId(rankingUserInfo.cards[0].cardId);
            thumbnailCardBuilder.Build();

            // The league icon is chosen from the entry's rate, not from its ranking.
            leagueIconBuilder.Build(rankingUserInfo.rate);


            // Ranks 1 to 3 show a medal sprite and hide the text. Any other rank shows text such
            // as "15位" and hides the image. Each branch sets both enabled flags, so a reused
            // builder drops the previous row's display state.
            switch (rankingUserInfo.ranking)
            {   
                case 1:
                    rankingImage.enabled = true;
                    rankingText.enabled = false;
                    rankingImage.sprite = sprite1st;
                    break;
                case 2:
                    rankingImage.enabled = true;
                    rankingText.enabled = false;
                    rankingImage.sprite = sprite2nd;
                    break;
                case 3:
                    rankingImage.enabled = true;
                    rankingText.enabled = false;
                    rankingImage.sprite = sprite3rd;
                    break;
                default:
                    rankingImage.enabled = false;
                    rankingText.enabled = true;
                    rankingText.text = StringExtension.Fmt("{0}位", rankingUserInfo.ranking) ;
                    break;
            }



        }


        void OnUserClick()
        {
            // Guards clicks that arrive before build has stored an entry.
            if (rankingUserInfo == null)
            {
                return;
            }

            PlaneParentUIRoot.GetInstance(gameObject.scene)
                .PushUI(PlaneUIName.MyPage, MyPageUIArgument.OtherUserPage(rankingUserInfo.userId));
        }


        void OnDeckDetailClick()
        {
            if (rankingUserInfo == null)
            {
                return;
            }

            // Opens the deck detail for whichever entry this builder most recently built.
            BattleEventDeckDetailUI.Open(rankingUserInfo, gameObject.scene);
        }

        /// <summary>
        /// Ranking rows need no extra work when hidden, so this override is empty.
        /// </summary>
        protected override void Hide()
        {

        }
    }








}
