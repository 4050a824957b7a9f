/*
 * Drives the deck selection screen shown before a quest, a versus match or a versus match by code.
 * Start first refreshes the deck, owned card, user status and user info caches. It then calls
 * Init, which reads the plane UI that opened the screen, turns it into a state number and switches
 * to the matching child component. That child answers the attack, back, home and deck edit buttons
 * and supplies the battle cost. Start then fills the header for the mode and sets IsPrepared, and
 * every deck change in the window checks again whether attack may be pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetFileLoaders;
using Elrezo;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.DeckSelect;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UserStatus;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Quest;
using Belretec.MatchMaking;
using Belretec.Tutorial.UI;
using Belretec.User;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.BattleEntrance
{
    /// <summary>
    /// State pattern root whose children are DeckSelectChildRoot components keyed by
    /// DeckSelectUIState numbers. Its public click handlers forward to whichever child is current.
    /// </summary>
    public class DeckSelectRoot :
        StatePatternRoot<DeckSelectRoot, DeckSelectChildRoot>,
        IBackButtonOwner,
        IHomeButtonOwner,
        IPlaneUIStarter
    {
        [SerializeField]
        private DeckSelectWindow deckSelectWindow;

        [SerializeField]
        private Text subtitleText;

        [SerializeField]
        private RectTransform plateParentTransform;

        [SerializeField]
        private AttackButton attackButton;

        /// <summary>
        /// The quest notice, face icon and quest name are filled only in the quest branch of Start.
        /// battleCostText is set for every state.
        /// </summary>
        [SerializeField, Header("Quest")]
        private Image shadowImage;

        [SerializeField]
        private GameObject questNoticeObject;

        [SerializeField]
        private CountUpText battleCostText;

        [SerializeField]
        private StageFaceIcon faceIcon;

        [SerializeField]
        private Text questNameText;

        /// <summary>
        /// Fields under this header are filled in the default branch of Start, which covers Versus
        /// and any other state that is not Quest or VersusByCode.
        /// </summary>
        [SerializeField, Header("Versus")]
        public GameObject versusNoticeObject;

        [SerializeField]
        private RectTransform leaguePlateTransform;

        [SerializeField]
        private RectTransform leagueNameTransform;

        /// <summary>
        /// The gem objects and gem images are indexed separately. An object is shown while its
        /// index is below maxRate, and an image is lit while its index is below rate.
        /// </summary>
        [SerializeField]
        private List<GameObject> leagueGemObjects;

        [SerializeField]
        private List<Image> leagueGemImages;

        [SerializeField, Header("VersusByCode")]
        public GameObject versusByCodeNoticeObject;

        /// <summary>
        /// Stays false until Start's state branch finishes. In the quest branch it turns true only
        /// inside the sprite load callback, or early when the quest argument is missing.
        /// </summary>
        private bool isPrepared = false;

        public bool IsPrepared
        {
            get { return this.isPrepared; }
        }

        /// <summary>
        /// Must run before Start wires the button events and reads the battle cost, because
        /// ChangeState here is what selects the CurrentChild those calls use.
        /// </summary>
        public void Init()
        {
            // The name of the plane UI currently switched to tells which entry path opened this
            // screen.
            var startMode = SingletonMonoBehaviour<PlaneParentUIRoot>
                .GetInstance(this.gameObject.scene)
                .Switcher.CurrentUIName;
            int stateMode;
            switch (startMode) {
            case PlaneUIName.DeckSelectForQuest:
                stateMode = DeckSelectUIState.Quest;
                break;
            case PlaneUIName.DeckSelectForVersus:
                stateMode = DeckSelectUIState.Versus;
                break;
            case PlaneUIName.DeckSelectForVersusByCode:
                stateMode = DeckSelectUIState.VersusByCode;
                break;
            // Any other UI name is logged as an error and falls back to Undefined, the same value
            // DefaultState returns.
            default:
                Debug.LogError("unexpected PlaneUIName: " + startMode);
                stateMode = DeckSelectUIState.Undefined;
                break;
            }
            // The attack button receives the mode before the state change, so it is configured for
            // the same mode the child will handle.
            this.attackButton.SetDeckSelectMode(stateMode);

            SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene)
                .ChangeState(stateMode);

            // Only the quest state takes extra input: the stage, scenario and card ids from the UI
            // argument. If that argument is absent, SetParameter is not called.
            if (stateMode == DeckSelectUIState.Quest) {
                var arg = SingletonMonoBehaviour<PlaneParentUIRoot>
                    .GetInstance(this.gameObject.scene)
                    .GetUIArgument<DeckSelectQuestArgument>();
                if (arg.IsDefined) {
                    var questArg = arg.Get();
                    var cast = this.CurrentChild as DeckSelectQuestState;
                    cast.SetParameter(questArg.stageId, questArg.scenarioId, questArg.cardId);
                }
            }
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so the cache refresh and the quest
        /// sprite load below can be awaited with yield before IsPrepared is set.
        /// </summary>
        private IEnumerator Start()
        {
            // Refreshing these caches first means the decks read by CheckAttackButtonEnabled, the
            // ration count compared in OnClickAttackButton and the user info read in the versus
            // branch come from the new responses.
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                BaseCache<DecksCache, AllDecksResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<UserStatusCache, UserStatusResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<UserInfoCache, UserResponseInfo>.Instance.UpdateCacheRequest()
            ));

            this.Init();

            // Decorative plate: grass corners at top left and bottom right, normal corners at the
            // other two, with both the plate and the corners set to half gray.
            var plate = MarblePlateInstantiater
                .CreatePlate(this.plateParentTransform)
                .SetHalfGrayColor();

            CornerDecorationInstantiater
                .CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();

            // These handlers are wired after Init, so each forwards to the child state that Init
            // already selected.
            attackButton.onClickEvent += SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene).OnClickAttackButton;

            // Versus and VersusByCode children return 0 here, so only the quest child can show a
            // nonzero cost.
            battleCostText.SetCurrent(SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene).CurrentChild.GetBattleCost());

            this.deckSelectWindow.OnClickDeckEditEvent += SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene).ClickDeckEditButton;

            this.deckSelectWindow.OnClickCloseEvent += SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene).ClickBackButton;

            this.deckSelectWindow.OnDeckChangeEvent += OnDeckChanged;

            // The window is initialised after its events are subscribed, so any event it raises
            // during Init already reaches these handlers.
            this.deckSelectWindow.Init();

            var state = SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene)
                .CurrentState;
            switch (state) {
            case DeckSelectUIState.Quest:
                this.subtitleText.text = "クエストに使うデッキを選択してください";

                this.questNoticeObject.gameObject.SetActive(true);
                this.versusNoticeObject.SetActive(false);
                this.versusByCodeNoticeObject.SetActive(false);
                this.shadowImage.enabled = true;

                this.faceIcon.SetFrame(StageFaceIconType.ForStage);

                var questArgOption = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene).GetUIArgument<DeckSelectQuestArgument>();
                // Without a quest argument there is no card to show, so the screen is marked
                // prepared and the icon load is skipped.
                if (questArgOption.IsEmpty) {
                    Debug.LogWarning("UnknownState: QuestArg is missing");
                    this.isPrepared = true;
                    break;
                }
                var arg = questArgOption.Get();
                var cardOpt = BaseStorage<CardStorage, CardData>.Instance.GetDataById(arg.cardId);
                // If the card id is not in storage, the thumbnail path falls back to an empty
                // string.
                var path = cardOpt.Map(card => card.CardHeroThumbnailImagePath).GetOrElse(string.Empty);

                // The name comes from the card's hero main name. It becomes empty if either the
                // card or its hero data is missing.
                this.questNameText.text = cardOpt
                    .FlatMap(card => card.HeroData)
                    .Map(hero => hero.mainName)
                    .GetOrElse(string.Empty); 
                // The coroutine waits here. The callback shows the icon, or null if no sprite came
                // back, and only then marks the screen prepared.
                yield return AssetDownloadManager.Instance.LoadAsync<Sprite>(path, spriteOpt =>
                {
                    this.faceIcon.SetSecret(false);
                    this.faceIcon.SetIcon(spriteOpt.GetOrElse(null));
                    this.isPrepared = true;
                });
                break;
            // The versus by code branch shows only its notice and sets no league information.
            case DeckSelectUIState.VersusByCode:
                this.subtitleText.text = "対人バトルに使うデッキを選択してください";

                this.questNoticeObject.gameObject.SetActive(false);
                this.versusNoticeObject.SetActive(false);
                this.versusByCodeNoticeObject.SetActive(true);
                this.shadowImage.enabled = false;
                this.isPrepared = true;
                break;
            // Covers Versus and any other state, such as Undefined.
            default:
                this.subtitleText.text = "対人バトルに使うデッキを選択してください";

                this.questNoticeObject.gameObject.SetActive(false);
                this.versusNoticeObject.SetActive(true);
                this.versusByCodeNoticeObject.SetActive(false);
                this.shadowImage.enabled = false;

                // Reads the user info that the cache refresh at the top of Start just updated.
                var userInfo = BaseCache<UserInfoCache, UserResponseInfo>.Instance.SafeGet().Value;

                var iconBuilder = UserUIInstantiater.LeagueIcon(this.leaguePlateTransform);
                var leaguePlate = iconBuilder.Build(userInfo.userInfo);
                leaguePlate.title.SetParent(this.leagueNameTransform, false);
                leaguePlate.EnableTitle();

                var maxRate = BaseStorage<LeagueStorage, LeagueData>.Instance
                    .GetMaxNextRate(userInfo.userInfo.rate, 1);
                var rate = BaseStorage<LeagueStorage, LeagueData>.Instance
                    .GetRateInCurrentLeague(userInfo.userInfo.rate);
                // Worked example: rate 2, maxRate 4 and five gems. Images 0 and 1 are lit, objects
                // 0 to 3 are shown, and object 4 is hidden.
                for (var i = 0; i < this.leagueGemImages.Count; i++) {
                    this.leagueGemImages[i].enabled = (i < rate);
                }
                for (var i = 0; i < this.leagueGemObjects.Count; i++) {
                    this.leagueGemObjects[i].SetActive(i < maxRate);
                }

                this.isPrepared = true;
                break;
            }
        }

        /// <summary>
        /// The index is ignored. The check reads the window's selected deck id instead.
        /// </summary>
        private void OnDeckChanged(int index)
        {
            this.CheckAttackButtonEnabled();
        }

        /// <summary>
        /// Attack is enabled only when the selected deck is in the cache and has at least 5 cards.
        /// For example, 4 cards gives LackUnit and 5 gives Enable.
        /// </summary>
        private void CheckAttackButtonEnabled()
        {
            var deckOption = BaseCache<DecksCache, AllDecksResponseInfo>.Instance.SafeGetById(this.deckSelectWindow.SelectingDeckId);
            if (deckOption.IsEmpty) {
                this.attackButton.SetState(AttackButtonState.LackUnit);
                return;
            }

            var cards = deckOption.Get().cards;
            if (cards.Count < 5) {
                this.attackButton.SetState(AttackButtonState.LackUnit);
                return;
            }
            this.attackButton.SetState(AttackButtonState.Enable);
        }

        public void ClickDeckEditButton()
        {
            this.CurrentChild.OnClickDeckEdit();
        }

        /// <summary>
        /// When the cost exceeds the ration count, a dialog opens instead of the attack. OK opens
        /// the ration top-up action and cancel does nothing. Otherwise the click goes to the
        /// current child.
        /// </summary>
        public void OnClickAttackButton()
        {
            var cost = SingletonMonoBehaviour<DeckSelectRoot>
                .GetInstance(this.gameObject.scene)
                .CurrentChild.GetBattleCost();

            // A cost of 0, as the versus children return, fails this check only when the ration
            // count is negative.
            if (cost > BaseCache<UserStatusCache, UserStatusResponseInfo>
                    .Instance.GetTreausreByEnum(TreasureEnum.Ration)) {
                var message = "食料が足りません。補給しますか？\n" +
                    "※対人バトルであれば食料は不要です";
                QuestSceneOkCancelPopUp.OpenDialog(
                    message, this.gameObject.scene,
                    () => {
                        var plus = new RationPlusButton();
                        plus.Action(this.gameObject.scene, null);
                    },
                    () => {});
                return;
            }

            this.CurrentChild.OnClickAttack();
        }

        public void ClickBackButton()
        {
            this.CurrentChild.OnClickBack();
        }

        public void ClickHomeButton()
        {
            this.CurrentChild.OnClickHome();
        }

        /// <summary>
        /// The device back button takes the same path as the on-screen back button.
        /// </summary>
        public void OnSystemBackButton()
        {
            this.ClickBackButton();
        }

        public override int DefaultState
        {
            get { return DeckSelectUIState.Undefined; }
        }

        /// <summary>
        /// 子ルートを設定する
        /// </summary>
        protected override void SetChildRoot()
        {
            // Dictionary.Add throws if a key is already present, so each state number may be
            // registered only once.
            childDictionary.Add(DeckSelectUIState.Undefined, this.GetOrAddComponent<DeckSelectQuestState>());
            childDictionary.Add(DeckSelectUIState.Quest, this.GetOrAddComponent<DeckSelectQuestState>());
            childDictionary.Add(DeckSelectUIState.Versus, this.GetOrAddComponent<DeckSelectVersusState>());
            childDictionary.Add(DeckSelectUIState.VersusByCode, this.GetOrAddComponent<DeckSelectVersusByCodeSutate>());
        }
    }
}
