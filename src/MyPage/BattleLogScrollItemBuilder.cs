/*
 * Fills one reused scroll row of the battle history from BattleLogUIRoot's list, picking the entry
 * by the row index passed to Init. Awake pre-builds five thumbnail cards per side, keyed by unit
 * color, so later rows only update existing cards. SetBattleLog then sets the result icons and
 * name plate colors, the surrender text, the battle type, the date, both name and rate widgets and
 * the cards. It also stores the opponent ID that the other-player button later opens.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;
using Belretec.Network.API.Models;
using Belretec.Common.UI.UserName;
using System.Collections.Generic;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.Cache;
using Belretec.Common.UI.Input.Single;

namespace Belretec.MyPage
{
    public class BattleLogScrollItemBuilder:AutoMoveScrollItemBuilder<BattleLogScrollItem>
    {
        /// <summary>
        /// Message texts for the result codes handled in SetResult; the three texts below them are
        /// battle type labels for SetBattleType.
        /// </summary>
        private const string EnemySurrenders = "相手が降参しました";
        private const string PlayerSurrenders = "自分が降参しました";
        private const string PlayerDisconnects = "戦闘を途中で終了しました";
        private const string LeagueBattle = "対人バトル";
        private const string RoomBattle = "対戦コード";

        [SerializeField]
        [Header("Battle info")]
        GameObject winIcon;
        [SerializeField]
        GameObject drawIcon;
        [SerializeField]
        GameObject loseIcon;
        [SerializeField]
        Text surrenderText;
        [SerializeField]
        Text battleTypeText;
        [SerializeField]
        Text battleDateText;

        [SerializeField]
        [Header("My player info")]
        List<BattleLogFrame> myBattleLogFrames;
        [SerializeField]
        Image myNameBase;
        [SerializeField]
        RectTransform myNameParent;
        [SerializeField]
        UserNameAndLeague myNamePrefab;

        UserNameAndLeague myNameAndLeague;
        /// <summary>
        /// Both dictionaries map an int cast of UnitColor to a card, filled once in
        /// InitThumbnailDictionary and looked up by BattleHistoryCardInfo.color.
        /// </summary>
        Dictionary<int,BattleLogCard> myLogCards = new Dictionary<int, BattleLogCard>();
        Dictionary<int,BattleLogCard> enemyLogCards = new Dictionary<int, BattleLogCard>();

        [SerializeField]
        [Header("Enemy player info")]
        List<BattleLogFrame> enemyBattleLogFrames;
        [SerializeField]
        Image enemyNameBase;
        [SerializeField]
        RectTransform enemyNameParent;
        [SerializeField]
        UserNameAndLeague enemyNamePrefab;

        UserNameAndLeague enemyNameAndLeague;

        [SerializeField]
        [Header("Button")]
        ScrollItemPartsButton otherPlayerPageButton;

        /// <summary>
        /// Set by SetBattleLog and read when the other-player page button is clicked; stays 0 until
        /// a log has been set.
        /// </summary>
        long enemyId=0;

        /// <summary>
        /// The light color marks a side that did not lose and the dark color a side that lost; see
        /// SetResult.
        /// </summary>
        static readonly Color32 WinBaseColor = new Color32(0xF4,0xDB,0xA3,0xFF);
        static readonly Color32 LoseBaseColor = new Color32(0x4E,0x3D,0x29,0xFF);

        void Awake()
        {
            InitThumbnailDictionary();
        }

        protected override void Init(long index)
        {
            var battleLogList = BattleLogUIRoot.Instance.BattleLogList;
            // The long index is cast to int, so it must be a valid position in BattleLogList, or
            // the indexer throws.
            var battleHistoryInfo=battleLogList[(int)index];

			var option_user=UserInfoCache.Instance.SafeGet();

            // When the user info cache is empty, the Option stays None and SetBattleLog shows an
            // empty string as the player's name.
            SetBattleLog(battleHistoryInfo,option_user.Map(r=>r.userInfo));
            otherPlayerPageButton.SetScrollItem(scrollItem);
        }

        void InitThumbnailDictionary()
        {
        	// Position i in this list pairs with frame i of both frame lists, so each list needs
        	// at least five frames; fewer make the indexer throw.
        	var colors=new List<UnitColor>{
        		UnitColor.Red,UnitColor.Blue,UnitColor.Green,UnitColor.Yellow,UnitColor.Cyan
        	};
        	for(int i=0;i<colors.Count;i++){
                int color=(int)colors[i];

                var logCard=InstantiateBattleLogCard(myBattleLogFrames[i]);
                myLogCards[color]=logCard;

                var enemyLogCard=InstantiateBattleLogCard(enemyBattleLogFrames[i]);
                enemyLogCards[color]=enemyLogCard;
            }
        }

        BattleLogCard InstantiateBattleLogCard(BattleLogFrame battleLogFrame)
        {
            // Each card is created under the frame's thumbnail parent and gets a touch trigger and
            // BattleLogCard added at runtime, so the prefab itself needs neither.
            var builder=ThumbnailCardAssets.Instance.InstantiateThumbnailCard(battleLogFrame.ThumbnailParent);
            var singleTouchEventTrigger=builder.gameObject.AddComponent<SingleTouchEventTrigger>();
            var battleLogCard=builder.gameObject.AddComponent<BattleLogCard>();
            battleLogCard.Init(builder,singleTouchEventTrigger,battleLogFrame.FrameImage);
            battleLogCard.SetScrollItem(scrollItem);
            return battleLogCard;
        }

        public void SetBattleLog(BattleHistoryInfo log,Option<UserInfo> userInfoOption)
        {
            SetResult(log.result);
            SetBattleType(log.battleType);
            SetBattleDate(log.date);
            SetMyNameAndRate(userInfoOption.Map(user=>user.userName).GetOrElse(string.Empty),log.selfRate);
            SetEnemyNameAndRate(log.enemyName,log.enemyRate);
            SetMyCards(log.selfCards);
            SetEnemyCards(log.enemyCards);
            enemyId=log.enemyUserId;
        }

        void SetResult(int battleResult)
        {
            winIcon.SetActive(BattleResult.Win(battleResult));
            loseIcon.SetActive(BattleResult.Lose(battleResult));
            drawIcon.SetActive(BattleResult.Draw(battleResult));

            // A draw leaves both plates light. A win darkens only the enemy plate, and a loss
            // darkens only the player's plate.
            myNameBase.color=BattleResult.Lose(battleResult)?LoseBaseColor:WinBaseColor;
            enemyNameBase.color=BattleResult.Win(battleResult)?LoseBaseColor:WinBaseColor;

            // Codes 4, 5 and 10 select one of the three message constants. Any other code clears
            // the text, so a reused row never keeps an old message.
            switch (battleResult)
            {
                case 4:
                    surrenderText.text=EnemySurrenders;
                    break;
                case 5:
                    surrenderText.text=PlayerSurrenders;
                    break;
                case 10:
                    surrenderText.text=PlayerDisconnects;
                    break;
                default:
                    surrenderText.text=string.Empty;
                    break;
            }
        }

        void SetBattleType(int battleType)
        {
            // Unknown types log an error and clear the label rather than throw, so the row still
            // draws.
            switch (battleType)
            {
                case 1:
                    battleTypeText.text=LeagueBattle;
                    break;
                case 2:
                    battleTypeText.text=RoomBattle;
                    break;
                default:
                    Debug.LogError("undefined battle type: "+battleType);
                    battleTypeText.text=string.Empty;
                    break;
            }
        }

        void SetBattleDate(System.DateTime date)
        {
            // Month, day and hour have no leading zero, while minutes always have two digits.
            battleDateText.text=date.ToString("yyyy/M/d H:mm");
        }

        void SetMyCards(List<BattleHistoryCardInfo> cardInfos)
        {
            // Only colors present in the list are updated, and cards for absent colors are not
            // reset here. A color missing from myLogCards throws KeyNotFoundException.
            foreach (var cardInfo in cardInfos)
            {
                var logCard=myLogCards[cardInfo.color];
                logCard.SetCard(cardInfo);
            }
        }

        void SetEnemyCards(List<BattleHistoryCardInfo> cardInfos)
        {
            foreach (var cardInfo in cardInfos)
            {
                var logCard=enemyLogCards[cardInfo.color];
                logCard.SetCard(cardInfo);
            }
        }

        void SetMyNameAndRate(string myName,int rate)
        {
            // The name widget is created on first use and reused on later calls, so each reused
            // row holds one instance per side.
            if (myNameAndLeague==null)
            {
                myNameAndLeague=Instantiate<UserNameAndLeague>(myNamePrefab);
                myNameAndLeague.SetPivotRight();
                myNameAndLeague.transform.SetParent(myNameParent,false);
            }
            // The second argument is always true for both sides in this class.
            myNameAndLeague.Init(myName,true,rate);
        }

        void SetEnemyNameAndRate(string enemyName,int rate)
        {
            if (enemyNameAndLeague==null)
            {
                enemyNameAndLeague=Instantiate<UserNameAndLeague>(enemyNamePrefab);
                enemyNameAndLeague.SetPivotRight();
                enemyNameAndLeague.transform.SetParent(enemyNameParent,false);
            }
            enemyNameAndLeague.Init(enemyName,true,rate);
        }

        public void ClickOtherPlayerPageButton()
        {
            // Opens the MyPage UI in other-user mode for the stored enemyId, using the
            // PlaneParentUIRoot of this object's scene.
            SingletonMonoBehaviour<PlaneParentUIRoot>
                .GetInstance(gameObject.scene)
                .PushUI(PlaneUIName.MyPage, MyPageUIArgument.OtherUserPage(enemyId));
        }
        protected override void Hide(){}
    }
}
