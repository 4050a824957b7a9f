/*
 * Shows one plane UI prefab at a time under a parent RectTransform and keeps a fixed set of shared
 * screen parts in step with it. OpenUI calls are served one at a time through a queue. Each call
 * disables input, runs its decider, looks up the UI's parameter in the static table, starts the
 * resource load and prepares the parts, hides parts, closes the old UI, instantiates and opens the
 * new one, then restores input. Back, system-back and home presses are forwarded to the open UI or
 * to actions the decider or parameter supplied. Init must run before OpenUI or DestroyUI.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.UI.UserStatus;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.Sounds.CriWare;

using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Card.UI.CardEntrance;
using Belretec.Card.UI.Encyclopedia;
using Belretec.Card.UI.OwnedCardList;
using Belretec.Card.UI.Repatration;
using Belretec.Card.UI.Composition;
using Belretec.Card.UI.Evolution;
using Belretec.Card.UI.DeckEditor;

using Belretec.Login;
using Belretec.PresentBox;
using Belretec.Home.UI.Background;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Mission;
using Belretec.MyPage;
using Belretec.Shop.UI.Canvas;
using Belretec.Item.UI;
using Belretec.BattleEntrance;
using Belretec.Island.UI.IslandHome;
using Belretec.Island.UI.IslandEditing;
using Belretec.Island.UI.IslandHidden;
using Belretec.Island.UI.IslandFriend;
using Belretec.Island.UI.TileWarehouse;
using Belretec.Island.UI.TileUpgrade;
using Belretec.Summon;
using Belretec.Battle;
using Belretec.Event.Battle.UI;
using Belretec.Quest.UI;

using Belretec.Tutorial.UI;

namespace Belretec.Home {
    public class PlaneParentUISwitcher
        : MonoBehaviour
        , IBackButtonOwner
        , IHomeButtonOwner
    {
        /// <summary>
        /// The thirteen shared parts. Init is called on every one, but a part whose IsInited stays
        /// false is skipped by every later broadcast and by ArePartsPrepared.
        /// </summary>
        private PlaneParentBlockCover blockCover = new PlaneParentBlockCover();
        private PlaneParentModalPanel modalPanel = new PlaneParentModalPanel();
        private PlaneParentTilePattern tilePattern = new PlaneParentTilePattern();
        private PlaneParentUserStatus userStatus = new PlaneParentUserStatus();
        private PlaneParentWallpaper wallpaper = new PlaneParentWallpaper();
        private PlaneParentCenterCloth centerCloth = new PlaneParentCenterCloth();
        private PlaneParentTopCloth topCloth = new PlaneParentTopCloth();
        private PlaneParentBottomCloth bottomCloth = new PlaneParentBottomCloth();
        private PlaneParentSubTitle subTitle = new PlaneParentSubTitle();
        private PlaneParentLoadingMark loadingMark = new PlaneParentLoadingMark();
        private PlaneParentTitleBar titleBar = new PlaneParentTitleBar();
        private PlaneParentLeftPillar leftPillar = new PlaneParentLeftPillar();
        private PlaneParentRightPillar rightPillar = new PlaneParentRightPillar();

        /// <summary>
        /// Built on first access. Its order is the order in which parts are initialized, prepared,
        /// hidden and shown.
        /// </summary>
        private List<IPlaneParentUIParts> __simplePartsList;
        private List<IPlaneParentUIParts> __SimplePartsList
        {
            get
            {
                if (__simplePartsList != null)
                {
                    return __simplePartsList;
                }

                return __simplePartsList = new List<IPlaneParentUIParts>
                {
                    blockCover, modalPanel, tilePattern, userStatus, wallpaper, centerCloth, topCloth, bottomCloth, subTitle, loadingMark, titleBar, leftPillar, rightPillar
                };
            }
        }

        /// <summary>
        /// Broadcasts an action only to parts that report IsInited, so uninitialized parts never
        /// see Prepare, CheckHide, CheckShow or raycast calls.
        /// </summary>
        private void SimplePartsListForEach(Action<IPlaneParentUIParts> action)
        {
            __SimplePartsList.ForEach(a =>
            {
                if (a.IsInited) action.SafeCall(a);
            });
        }

        /// <summary>
        /// Unlike the other broadcasts, this calls Init on every part without checking IsInited.
        /// </summary>
        private void InitSimpleParts(PlaneParentUIExternalObjects objects)
        {
            __SimplePartsList.ForEach(a => a.Init(objects));
        }

        /// <summary>
        /// Uninitialized parts count as prepared. For example, if only two parts are inited and
        /// both are prepared, the result is true, and if no part is inited the result is also true.
        /// </summary>
        private bool ArePartsPrepared()
        {
            foreach (var parts in __SimplePartsList)
            {
                if (parts.IsInited)
                {
                    if (!parts.IsPrepared)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// These are committed only after the new UI's parts are prepared. While the old UI is
        /// closing, they still describe the old UI.
        /// </summary>
        private PlaneUIName currentUIName;
        public PlaneUIName CurrentUIName => currentUIName;
        private object currentUIArgument;
        public object CurrentUIArgument => currentUIArgument;

        /// <summary>
        /// These are set together in OpenNewUI. CloseOldUI destroys the object and clears the
        /// switch.
        /// </summary>
        private GameObject currentUIObject;
        private IPlaneUISwitch currentUISwitch;

        /// <summary>
        /// Each new UI instance is parented here with its local layout kept.
        /// </summary>
        [SerializeField]
        private RectTransform planeUIParent;
        /// <summary>
        /// Taken from Init and closed in reverse order by DestroyUI.
        /// </summary>
        private IEnumerable<UICanvasBehaviour> uiCanvases;

        /// <summary>
        /// This switcher is registered as the back and home button owner before the parts are
        /// initialized, so the parts' buttons route through ClickBackButton and ClickHomeButton.
        /// </summary>
        public void Init(PlaneParentUIExternalObjects objects)
        {
            InitSimpleParts(objects.SetBackButtonOwner(this).SetHomeButtonOwner(this));
            uiCanvases = objects.UICanvases;
        }

        /// <summary>
        /// This is true while any decider is queued, including the one currently running.
        /// </summary>
        public bool IsUIOpening => uiDeciderQueue.Count > 0;
        private Queue<PlaneUIDecider> uiDeciderQueue = new Queue<PlaneUIDecider>();

        private void EnqueueUIDecider(PlaneUIDecider uiDecider) => uiDeciderQueue.Enqueue(uiDecider);
        private void DequeueUIDecider() => uiDeciderQueue.Dequeue();

        /// <summary>
        /// Each decider stays at the head of the queue until its own call dequeues it. For example,
        /// if A and B are opened in the same frame, B polls once per frame until A finishes.
        /// </summary>
        public IEnumerator OpenUI(PlaneUIDecider uiDecider)
        {
            EnqueueUIDecider(uiDecider);
            while (uiDeciderQueue.Peek() != uiDecider)
            {
                yield return null;
            }

            // Input is cut before Decide runs, so neither the old UI nor the parts react while the
            // switch is in progress.
            DisableRaycasts();

            {
                // UIName is read only after Decide has finished.
                yield return StartCoroutine(uiDecider.Decide());

                Debug.LogWarning($"### {GetType().Name} - After Decide UI: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            var uiName = uiDecider.UIName;
            {
                // On every early exit the decider is dequeued, so later OpenUI calls are not
                // blocked.
                var success = PlaneUIParameters.TryGetValue(uiName, out PlaneUIParameter uiParameter);
                if (!success)
                {
                    Debug.LogError($"undefined plane ui: {uiName}");
                    DequeueUIDecider();
                    yield break;
                }

                {
                    Debug.LogWarning($"### {GetType().Name} - Before Start Request New UI: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                // Loading starts here, so the asset can load while the old UI is closing.
                var uiRequest = PrepareNewUI(uiParameter);
                if (uiRequest == null)
                {
                    Debug.LogError($"ui request is null: {uiName}");
                    DequeueUIDecider();
                    yield break;
                }

                {
                    Debug.LogWarning($"### {GetType().Name} - Before Hide Parts: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                // Parts the new UI does not use are hidden before the old UI closes.
                CheckHideParts(uiParameter);

                {
                    Debug.LogWarning($"### {GetType().Name} - After Hide Parts: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                {
                    Debug.LogWarning($"### {GetType().Name} - Before Close Old UI: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                yield return StartCoroutine(CloseOldUI());

                {
                    Debug.LogWarning($"### {GetType().Name} - After Close Old UI: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                // This is an if, not a loop, so it waits at most one frame for the load.
                if (!uiRequest.isDone)
                {
                    yield return null;
                }

                {
                    Debug.LogWarning($"### {GetType().Name} - After Finish Request: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                // Polls once per frame until every inited part reports IsPrepared.
                while (!ArePartsPrepared())
                {
                    yield return null;
                }

                {
                    Debug.LogWarning($"### {GetType().Name} - After Complete Prepare Parts: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                currentUIName = uiName;
                currentUIArgument = uiDecider.UIArg;
                // This override takes priority over the UI's own back owner in ClickBackButton.
                overwrittenBackButtonAction = uiDecider.OverwrittenBackButtonAction;

                {
                    Debug.LogWarning($"### {GetType().Name} - Before Open New UI: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                yield return StartCoroutine(OpenNewUI(uiRequest, uiParameter));

                {
                    Debug.LogWarning($"### {GetType().Name} - After Open New UI: {(Time.realtimeSinceStartup * 1000):n3}");
                }

                // This runs even when OpenNewUI stopped early because of a load or component
                // error.
                DoAfterOpenNewUI(uiParameter);
            }

            // Dequeuing lets the next waiting OpenUI call proceed.
            DequeueUIDecider();

            BeginnerHelpPopup.OpenCanvasIfNeed(uiDecider.UIName, gameObject.scene);
        }

        /// <summary>
        /// This clears the forwarding targets, so home presses do nothing during a switch. System
        /// back falls through to ClickBackButton. Back presses still reach
        /// overwrittenBackButtonAction, which is not cleared here and is replaced in OpenUI.
        /// One-time listeners on onDisabledRaycast fire here.
        /// </summary>
        private void DisableRaycasts()
        {
            backButtonOwnerFromUI = null;
            homeButtonOwnerFromUI = null;

            overwrittenSystemBackAction = null;

            currentUISwitch?.DisableRaycasts();
            onDisabledRaycast.SafeCall();
            SimplePartsListForEach(a => a.DisableRaycastEvent());
        }

        /// <summary>
        /// Returns null without preparing any part when the parameter cannot start a request.
        /// OpenUI then aborts.
        /// </summary>
        private ResourceRequest PrepareNewUI(PlaneUIParameter uiParameter)
        {
            Debug.LogWarning($"### {GetType().Name} - Start Request UI: {(Time.realtimeSinceStartup * 1000):n3}");

            var uiRequest = uiParameter.DoRequest();

            {
                if (uiRequest == null)
                {
                    Debug.LogError($"ui request is null: {currentUIName}");
                    return null;
                }

            }

            {
                Debug.LogWarning($"### {GetType().Name} - Before Prepare Simple Parts: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            SimplePartsListForEach(a => a.Prepare(uiParameter));

            {
                Debug.LogWarning($"### {GetType().Name} - After Prepare Simple Parts: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            return uiRequest;
        }

        private void CheckHideParts(PlaneUIParameter uiParameter)
        {
            SimplePartsListForEach(a => a.CheckHide(uiParameter));
        }

        /// <summary>
        /// Does nothing when no UI is open. Otherwise it waits for the UI's Close coroutine, if it
        /// returns one, and then destroys the instance.
        /// </summary>
        private IEnumerator CloseOldUI()
        {
            if (currentUISwitch != null)
            {
                var closeTask = currentUISwitch.Close();
                if (closeTask != null)
                {
                    yield return StartCoroutine(closeTask);
                }

                Destroy(currentUIObject);
                currentUISwitch = null;
            }
        }

        /// <summary>
        /// Raised at the very start of OpenNewUI, before the asset is checked.
        /// </summary>
        public event StartOpenNewUIHandler StartOpenNewUI;
        public delegate void StartOpenNewUIHandler();

        /// <summary>
        /// Instantiates the loaded prefab and drives its IPlaneUISwitch through Prepare, Open and
        /// the opened state, then restores input. Any error logs and stops, leaving raycasts
        /// disabled and the forwarding targets null.
        /// </summary>
        private IEnumerator OpenNewUI(ResourceRequest uiRequest, PlaneUIParameter uiParameter)
        {
            StartOpenNewUI?.Invoke();

            {
                Debug.LogWarning($"### {GetType().Name} - Before Instantiate UI: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            if (uiRequest.asset == null)
            {
                Debug.LogError("cannot load ui");
                yield break;
            }
            // Passing false to SetParent keeps the prefab's local transform values under
            // planeUIParent.
            currentUIObject = Instantiate(uiRequest.asset as GameObject);
            currentUIObject.transform.SetParent(planeUIParent, false);

            {
                Debug.LogWarning($"### {GetType().Name} - After Instantiate UI: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            if (currentUIObject == null)
            {
                Debug.LogError("cannot instantiate");
                yield break;
            }

            {
                Debug.LogWarning($"### {GetType().Name} - Before GetComponent: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            currentUISwitch = currentUIObject.GetComponent<IPlaneUISwitch>();

            {
                Debug.LogWarning($"### {GetType().Name} - After GetComponent: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            {
                Debug.LogWarning($"### {GetType().Name} - Before Do AfterLoading: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            // The after-loading hook runs before the IPlaneUISwitch check, so it runs even on a
            // prefab that lacks the component. The deck editor parameters use it to call Init on
            // the DeckEditorRoot.
            uiParameter.DoAfterLoading.SafeCall(currentUIObject);

            {
                Debug.LogWarning($"### {GetType().Name} - After Do AfterLoading: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            if (currentUISwitch == null)
            {
                Debug.LogError($"cannot find {typeof(IPlaneUISwitch).Name}");
                yield break;
            }

            {
                Debug.LogWarning($"### {GetType().Name} - Before Prepare: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            // Prepare may return null. In that case only IsPrepared is polled.
            var preparation = currentUISwitch.Prepare();

            if (preparation != null)
            {
                yield return StartCoroutine(preparation);
            }

            {
                Debug.LogWarning($"### {GetType().Name} - After Prepare: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            while (!currentUISwitch.IsPrepared)
            {
                yield return null;
            }

            {
                Debug.LogWarning($"### {GetType().Name} - Before Open: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            // The argument is true only when no scene transition is running.
            currentUISwitch.Open(!SceneTransitionManager.Instance.IsTransitioning);

            {
                Debug.LogWarning($"### {GetType().Name} - After Open: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            {
                Debug.LogWarning($"### {GetType().Name} - Before Show Parts: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            // Parts are shown after Open starts but before the UI reaches its opened state.
            CheckShowParts(uiParameter);

            {
                Debug.LogWarning($"### {GetType().Name} - After Show Parts: {(Time.realtimeSinceStartup * 1000):n3}");
            }

            // Input is restored only once the UI reports that it is opened. One-time
            // onEnabledRaycast listeners fire after that.
            while (!currentUISwitch.IsOpenedState())
            {
                yield return null;
            }

            currentUISwitch.EnableRaycasts();
            onEnabledRaycast.SafeCall();

            // The targets come from components on the new UI's root object. A UI without these
            // interfaces leaves the back and home buttons inert unless the decider supplied an
            // override.
            backButtonOwnerFromUI = currentUIObject.GetComponent<IBackButtonOwner>();
            homeButtonOwnerFromUI = currentUIObject.GetComponent<IHomeButtonOwner>();
            overwrittenSystemBackAction = uiParameter.OnSystemBackToOverwrite;

            SimplePartsListForEach(a => a.EnableRaycastEvent(uiParameter));
        }

        private void CheckShowParts(PlaneUIParameter uiParameter)
        {
            SimplePartsListForEach(a => a.CheckShow(uiParameter));
        }

        /// <summary>
        /// Runs once the new UI is open. It can close the loading screen, notify the UI and stop
        /// voice playback, each as the parameter requires.
        /// </summary>
        private void DoAfterOpenNewUI(PlaneUIParameter uiParameter)
        {
            if (uiParameter.ShouldCloseLoadingScreen)
            {
                SceneTransitionManager.Instance.CompleteAndCloseLoading(null);
            }
            currentUISwitch?.DoAfterOpenUI();

            if (uiParameter.ShouldStopVoice)
            {
                SoundManager.Instance.Stop(SoundType.Voice);
            }
        }

        /// <summary>
        /// Waits until no OpenUI call is queued, then disables input, destroys the parts, closes
        /// the current UI and closes the canvases from Init in reverse. For example, canvases [A,
        /// B, C] close as C, B, A.
        /// </summary>
        public IEnumerator DestroyUI()
        {
            while (IsUIOpening)
            {
                yield return null;
            }

            DisableRaycasts();

            SimplePartsListForEach(a => a.DestroyParts());

            yield return StartCoroutine(CloseOldUI());

            uiCanvases.Reverse().ToList().ForEach(
                canvas => CanvasStack.GetInstance(gameObject.scene).CloseCanvas(canvas));
        }

        /// <summary>
        /// Static and built on first access, so every switcher shares the same parameter instances
        /// across all opens. DeckSelectForVersus and DeckSelectForVersusByCode each get their own
        /// DeckSelectUIParameter instance.
        /// </summary>
        private static Dictionary<PlaneUIName, PlaneUIParameter> __planeUIParameters;

        public static Dictionary<PlaneUIName, PlaneUIParameter> PlaneUIParameters => __planeUIParameters ?? (__planeUIParameters = new Dictionary<PlaneUIName, PlaneUIParameter>
        {
            { PlaneUIName.HomeEntrance, new HomeEntranceUIParameter() },
            { PlaneUIName.LoginBonus, new LoginBonusUIParameter() },
            { PlaneUIName.CardEntrance, new CardEntranceUIParameter() },
            { PlaneUIName.Encyclopedia, new EncyclopediaUIParameter() },
            { PlaneUIName.OwnedCardList, new OwnedCardListUIParameter() },
            { PlaneUIName.Repatration, new RepatrationUIParameter() },
            { PlaneUIName.Composition, new CompositionUIParameter() },
            { PlaneUIName.Evolution, new EvolutionUIParameter() },
            { PlaneUIName.DeckEditor, GetDeckEditorParameter((int)DECK_EDITOR_TYPE.RECOMMEND) },
            { PlaneUIName.SelectFavorite, GetDeckEditorParameter((int)DECK_EDITOR_TYPE.FAVORITE) },
            { PlaneUIName.PrepartionVersus, GetDeckEditorParameter((int)DECK_EDITOR_TYPE.PVP) },
            { PlaneUIName.PrepartionVersusByCode, GetDeckEditorParameter((int)DECK_EDITOR_TYPE.PVP_BY_CODE) },
            { PlaneUIName.PrepartionQuest, GetDeckEditorParameter((int)DECK_EDITOR_TYPE.QUEST) },
            { PlaneUIName.PrepartionSiege, GetDeckEditorParameter((int)DECK_EDITOR_TYPE.SIEGE) },
            { PlaneUIName.Mission, new MissionUIParameter() },
            { PlaneUIName.PresentBox, new PresentBoxUIParameter() },
            { PlaneUIName.MyPage, new MyPageUIParameter() },
            { PlaneUIName.BattleLog, new BattleLogUIParameter() },
            { PlaneUIName.ShopShowcase, new ShopShowcaseUIParameter() },
            { PlaneUIName.EtcetraMenu, new EtcetraMenuUIParameter() },
            { PlaneUIName.UseItemSelect, new ItemSelectorUIParameter() },
            { PlaneUIName.UseItemTargetCard, new CardSelectorUIParameter() },
            { PlaneUIName.BattleEntrance, new BattleEntranceUIParameter() },
            { PlaneUIName.DeckSelectForVersus, new DeckSelectUIParameter() },
            { PlaneUIName.DeckSelectForVersusByCode, new DeckSelectUIParameter() },
            { PlaneUIName.DeckSelectForQuest, new DeckSelectUIForQuestParameter() },
            { PlaneUIName.IslandHome, new IslandHomeUIParameter() },
            { PlaneUIName.IslandEditing, new IslandEditingUIParameter() },
            { PlaneUIName.IslandHidden, new IslandHiddenUIParameter() },
            { PlaneUIName.IslandFriend, new IslandFriendUIParameter() },
            { PlaneUIName.TileWarehouse, new TileWarehouseUIParameter() },
            { PlaneUIName.TileUpgrade, new TileUpgradeUIParameter() },
            { PlaneUIName.Summon, new SummonEntranceUIParameter() },
            { PlaneUIName.BattleEventEntrance, new BattleEventEntranceParameter() },
            { PlaneUIName.BattleEventRanking, new BattleEventRankingParameter() },
            { PlaneUIName.BattleEventReward, new BattleEventRewardParameter() },
            { PlaneUIName.Quest, new QuestUIParameter() }
        });

        /// <summary>
        /// FAVORITE gets a FavoriteDeckEditorUIParameter, and every other type gets a plain
        /// DeckEditorUIParameter. The lambda captures the state. For example, PrepartionQuest
        /// stores QUEST and later calls Init(QUEST) on the loaded prefab's DeckEditorRoot.
        /// </summary>
        private static PlaneUIParameter GetDeckEditorParameter(int deckEditorState)
        {
            DeckEditorUIParameter deckEditorUIParameter = deckEditorState == (int)DECK_EDITOR_TYPE.FAVORITE
                ? new FavoriteDeckEditorUIParameter()
                : new DeckEditorUIParameter();
            return deckEditorUIParameter.SetDoAfterLoadingAction(cardUIObject =>
            {
                var editorRoot = cardUIObject.GetComponent<DeckEditorRoot>();
                if (editorRoot != null) editorRoot.Init(deckEditorState);
                else Debug.LogError("cannot find deck editor root");
            });
        }
        
        private IBackButtonOwner backButtonOwnerFromUI;
        /// <summary>
        /// Ignored while any LoadingScreen object exists. The decider's override wins over the UI's
        /// own back owner. With neither set, the press does nothing.
        /// </summary>
        public void ClickBackButton()
        {
            if (FindObjectOfType<LoadingScreen>() != null) return;

            if (overwrittenBackButtonAction != null)
                overwrittenBackButtonAction();
            else if (backButtonOwnerFromUI != null)
                backButtonOwnerFromUI.ClickBackButton();
        }

        private Action overwrittenBackButtonAction;
        private Action<Scene> overwrittenSystemBackAction;
        /// <summary>
        /// Uses the parameter's system-back override, passing this scene, when the open UI set one.
        /// Otherwise it behaves like the back button.
        /// </summary>
        public void OnSystemBack()
        {
            if (overwrittenSystemBackAction == null)
            {
                ClickBackButton();
            }
            else
            {
                overwrittenSystemBackAction(gameObject.scene);
            }
        }

        private IHomeButtonOwner homeButtonOwnerFromUI;
        /// <summary>
        /// Ignored while any LoadingScreen exists, and also when the open UI has no home owner.
        /// </summary>
        public void ClickHomeButton()
        {
            if (FindObjectOfType<LoadingScreen>() != null) return;

            if (homeButtonOwnerFromUI != null)
                homeButtonOwnerFromUI.ClickHomeButton();
        }

        private event Action onDisabledRaycast;
        /// <summary>
        /// The listener unsubscribes itself before running the callback, so it fires only on the
        /// next DisableRaycasts. Each call adds a separate listener.
        /// </summary>
        public void AddDisabledRaycastOneTimeListener(Action callback)
        {
            Action listener = null;
            listener = () =>
            {
                onDisabledRaycast -= listener;
                callback.SafeCall();
            };
            onDisabledRaycast += listener;
        }

        private event Action onEnabledRaycast;
        /// <summary>
        /// Fires once, the next time a newly opened UI reaches its opened state and raycasts are
        /// re-enabled. Each call adds a separate listener.
        /// </summary>
        public void AddEnabledRaycastOneTimeListener(Action callback)
        {
            Action listener = null;
            listener = () =>
            {
                onEnabledRaycast -= listener;
                callback.SafeCall();
            };
            onEnabledRaycast += listener;
        }
    }
}
