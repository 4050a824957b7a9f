/*
 * Runs the waiting screen shown while a battle is matched and loaded, and an API observer that
 * turns matchmaking API errors into non-retrying dialogs, usually followed by a return to the
 * title scene. OpenMatchMakeWaitingScreen picks a screen and an init routine by the argument's
 * runtime type. The multi, create-room and join-room routines set up the UI, take a pre-built
 * battle argument from a scene singleton, and start a twin scene swap whose callback starts the
 * matching coroutine and stores it in currentMatchingCoroutine. Success runs LockScreen and then
 * BattleStarter.PostLoad; cancel and failure paths stop that coroutine, re-enable the buttons and
 * swap back out of twin mode. needWaitBGM holds the closing animation until the battle BGM change
 * settles.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Elrezo;
using Elrezo.Http;
using Elrezo.Concurrent;

using SWorker;

using Belretec.Battle;
using Belretec.Common;
using Belretec.Network;
using Belretec.Operation;
using Belretec.Constants;
using Belretec.Network.API;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Client;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.SceneTransition;

namespace Belretec.MatchMaking
{
    /// <summary>
    /// Loading screen for multi matchmaking, room creation and room joining; the single case in
    /// OpenMatchMakeWaitingScreen uses a different screen type instead.
    /// </summary>
    public class MatchMakeWaitingScreen : LoadingScreen
    {
        /// <summary>
        /// Resource path that CreateMatchMakeWaitingScreen passes to CreateLoadingScreen to build
        /// this screen.
        /// </summary>
        private static readonly string PrefabPath = "Prefabs/Battle/MatchMakeWaitingUI";

        #region UIフィールド
        [SerializeField]
        private GameObject indicator;

        [SerializeField]
        private GameObject createRoomObject;

        [SerializeField]
        private GameObject joinRoomObject;

        [SerializeField]
        private RectTransform backgroundTransform;

        [SerializeField]
        private RectTransform paperTransform;

        [SerializeField]
        private CanvasGroup tipsCanvasGroup;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private Button okButton;

        [SerializeField]
        private Text roomCodeText;

        [SerializeField]
        private InputField roomCodeInput;

        [SerializeField]
        private Text messageText;

        /// <summary>
        /// LockScreen registers a one-time animation event listener here and then sets the
        /// ChangeWindow trigger on its animator.
        /// </summary>
        [SerializeField]
        private AnimatorHelper animatorHelper;

        [SerializeField]
        private Text messageAreaText;

        [SerializeField]
        private TilePatternBackground tilePatternBackgroundPrefab;

        [SerializeField]
        private SingleTouchButton lineButton;

        [SerializeField]
        private SingleTouchButton twitterButton;
        #endregion

        /// <summary>
        /// The setter below replaces null with GlobalEvent.EmptyEvent, so this field never holds
        /// null.
        /// </summary>
        private System.Action cancelAction = GlobalEvent.EmptyEvent;
        
        public System.Action CancelAction
        {
            set { cancelAction = value ?? GlobalEvent.EmptyEvent; }
        }

        private System.Action okAction = GlobalEvent.EmptyEvent;

        /// <summary>
        /// Like CancelAction, a null value is stored as GlobalEvent.EmptyEvent.
        /// </summary>
        public System.Action OkAction
        {
            set { okAction = value ?? GlobalEvent.EmptyEvent; }
        }
        
        /// <summary>
        /// True only while the cancel button is active, enabled and interactable; ChangeToLoading
        /// and ChangeToWaitingOpponent clear interactable and LockScreen hides the button, so back
        /// input stops cancelling from then on.
        /// </summary>
        private bool IsCancelable => cancelButton.isActiveAndEnabled && cancelButton.interactable;

        /// <summary>
        /// Set only by SetRoomCodeText; read by the share messages and by OnFailedWaitingCode,
        /// which skips the server stop request while it is null or empty.
        /// </summary>
        private string roomCode;

        /// <summary>
        /// Set by LockScreen and cleared once the BGM change finishes (1.4 seconds later on a
        /// defined result); CloseLoadingScreenAnimation waits while it is true.
        /// </summary>
        private bool needWaitBGM;

        /// <summary>
        /// Assigned only for the multi screen; LockScreen and OnAppPauseOnWaitingMulti clear it, so
        /// a resume is handled at most once and never after the screen is locked.
        /// </summary>
        private Action<bool> onAppPause;

        /// <summary>
        /// Each stop path checks this for null, stops it and resets it to null, so a repeated
        /// cancel does not stop a finished or already stopped coroutine.
        /// </summary>
        private Coroutine currentMatchingCoroutine;

        /// <summary>
        /// The argument's runtime type selects the screen: single uses the talk loading screen, the
        /// other three build this prefab. Only the multi branch installs a pause handler. Open is
        /// called after the init routine has already requested the twin scene swap.
        /// </summary>
        public static LoadingScreen OpenMatchMakeWaitingScreen(MatchMakingArgument arg)
        {
            LoadingScreen screen = null;
            if (arg is MatchMakingArgumentSingle)
            {
                screen = NowLoadingFadeScreenWithTalk.CreateQuestLoadingScreenWithTalk();
                var matchMakingArgument = arg as MatchMakingArgumentSingle;
                InitSingleScreen(screen as NowLoadingFadeScreenWithTalk, matchMakingArgument);
            }
            else if (arg is MatchMakingArgumentMulti)
            {
                var matchMakingScreen = CreateMatchMakeWaitingScreen();
                screen = matchMakingScreen;
                var matchMakingArgument = arg as MatchMakingArgumentMulti;
                InitMultiScreen(matchMakingScreen, matchMakingArgument);
                matchMakingScreen.onAppPause = matchMakingScreen.OnAppPauseOnWaitingMulti;
            }
            else if (arg is MatchMakingArgumentCreateRoom)
            {
                screen = CreateMatchMakeWaitingScreen();
                var matchMakingArgument = arg as MatchMakingArgumentCreateRoom;
                InitCreateRoomScreen(screen as MatchMakeWaitingScreen, matchMakingArgument);
            }
            else if (arg is MatchMakingArgumentJoinRoom)
            {
                screen = CreateMatchMakeWaitingScreen();
                var matchMakingArgument = arg as MatchMakingArgumentJoinRoom;
                InitJoinRoomScreen(screen as MatchMakeWaitingScreen, matchMakingArgument);
            }

            screen.Open();
            return screen;
        }

        /// <summary>
        /// Activates the talk screen and gives Init a callback that swaps to the Battle scene in
        /// twin mode and loads the battle for the stage id; load success exits twin mode and calls
        /// BattleStarter.PostLoad, load failure force-replaces the scene with the Plane scene at
        /// the battle entrance UI.
        /// </summary>
        private static void InitSingleScreen(NowLoadingFadeScreenWithTalk screen, MatchMakingArgumentSingle matchMakingArgument)
        {
            screen.gameObject.SetActive(true);
            screen.Init(
                matchMakingArgument.scenarioId,
                () =>
                {
                    // The battle argument is fetched inside the callback, from the singleton in
                    // the screen's own scene, so it is built only when Init's callback runs.
                    var arg = SingletonMonoBehaviour<MatchMakingRootSingle>.GetInstance(screen.gameObject.scene).GetArgPre();
                    OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareAndSwapScene(
                        ScenePath.Battle,
                        screen,
                        arg,
                        null,
                        () =>
                        {
                            // The load coroutine runs on the screen object, not on
                            // MatchMakingRootSingle.
                            screen.StartCoroutine(SingletonMonoBehaviour<MatchMakingRootSingle>.GetInstance(screen.gameObject.scene)
                                .LoadBattle(
                                    arg,
                                    matchMakingArgument.stageId,
                                    () =>
                                    {
                                        OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ExitTwinMode();
                                        var battleStarter = GameObject.FindObjectOfType<BattleStarter>();
                                        battleStarter.PostLoad();
                                    },
                                    () => OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ForceReplaceScene(
                                        ScenePath.Plane,
                                        screen,
                                        new Belretec.Home.HomeSceneArgument(Home.PlaneUIDecider.Decider(Home.PlaneUIName.BattleEntrance, null)))));
                        });
                });
        }

        /// <summary>
        /// Shows tips, the indicator and the searching message, with the paper, OK button and room
        /// panels hidden. LoadBattle gets three outcomes: OnSuccess, OnMultiFailed, and an
        /// error-code handler from OnFailedMatching that can restart matching.
        /// </summary>
        private static void InitMultiScreen(MatchMakeWaitingScreen screen, MatchMakingArgumentMulti matchMakingArgument)
        {
            screen.paperTransform.gameObject.SetActive(false);
            screen.tipsCanvasGroup.alpha = 1;
            screen.indicator.gameObject.SetActive(true);
            screen.messageText.text = "対戦相手を探しています";
            screen.okButton.gameObject.SetActive(false);
            screen.createRoomObject.SetActive(false);
            screen.joinRoomObject.SetActive(false);
            // Cancelling in multi stops the server-side multi request through OnMultiFailed.
            screen.CancelAction = screen.OnMultiFailed;

            var arg = SingletonMonoBehaviour<MatchMakingRootMulti>.GetInstance(screen.gameObject.scene).GetArgPre();
            // The coroutine handle is stored only in this swap's completion callback; a cancel
            // before that finds currentMatchingCoroutine null and sends no stop request.
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareAndSwapScene(
                ScenePath.Battle,
                screen,
                arg,
                null,
                () =>
                {
                    // コルーチン生成
                    screen.currentMatchingCoroutine = screen.StartCoroutine(
                        SingletonMonoBehaviour<MatchMakingRootMulti>.GetInstance(screen.gameObject.scene).LoadBattle(
                            arg,
                            () => screen.OnSuccess(arg),
                            screen.OnMultiFailed,
                            OnFailedMatching(screen, matchMakingArgument, arg)));
                });
        }

        private static void InitCreateRoomScreen(MatchMakeWaitingScreen screen, MatchMakingArgumentCreateRoom matchMakingArgument)
        {
            // Share buttons start disabled because no room code exists yet; SetRoomCodeText
            // enables them once a code is set.
            screen.twitterButton.Disabled = true;
            screen.lineButton.Disabled = true;

            screen.paperTransform.gameObject.SetActive(true);
            screen.tipsCanvasGroup.alpha = 0;
            screen.indicator.gameObject.SetActive(false);
            screen.okButton.gameObject.SetActive(false);
            screen.createRoomObject.SetActive(true);
            screen.joinRoomObject.SetActive(false);
            // Cancel and failure both go to OnFailedWaitingCode, which also asks the server to
            // stop the code request when roomCode is set.
            screen.CancelAction = screen.OnFailedWaitingCode;

            var arg = SingletonMonoBehaviour<MatchMakingRootRoom>.GetInstance(screen.gameObject.scene).GetArgPre();
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareAndSwapScene(
                ScenePath.Battle,
                screen,
                arg,
                null,
                () =>
                {
                    // コルーチン生成
                    screen.currentMatchingCoroutine = screen.StartCoroutine(
                        SingletonMonoBehaviour<MatchMakingRootRoom>.GetInstance(screen.gameObject.scene).CreateRoom(
                            arg,
                            screen,
                            onSuccess: () => screen.OnSuccess(arg),
                            onFailed: screen.OnFailedWaitingCode));
                });
        }

        /// <summary>
        /// Shows the OK button and the code input panel; JoinRoom receives this screen and can read
        /// the typed code through GetRoomCodeForJoinRoom. Failure goes to OnFailedInputCode, which
        /// sends no stop request, while cancel uses OnFailedWaitingCode and skips its stop request
        /// unless SetRoomCodeText set a code.
        /// </summary>
        private static void InitJoinRoomScreen(MatchMakeWaitingScreen screen, MatchMakingArgumentJoinRoom matchMakingArgument)
        {
            screen.paperTransform.gameObject.SetActive(true);
            screen.tipsCanvasGroup.alpha = 0;
            screen.indicator.gameObject.SetActive(false);
            screen.okButton.gameObject.SetActive(true);
            screen.createRoomObject.SetActive(false);
            screen.joinRoomObject.SetActive(true);
            screen.CancelAction = screen.OnFailedWaitingCode;

            var arg = SingletonMonoBehaviour<MatchMakingRootRoom>.GetInstance(screen.gameObject.scene).GetArgPre();
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareAndSwapScene(
                ScenePath.Battle,
                screen,
                arg,
                null,
                () =>
                {
                    // コルーチン生成
                    screen.currentMatchingCoroutine = screen.StartCoroutine(
                        SingletonMonoBehaviour<MatchMakingRootRoom>.GetInstance(screen.gameObject.scene).JoinRoom(
                            arg,
                            screen,
                            onSuccess: () => screen.OnSuccess(arg),
                            onFailed: screen.OnFailedInputCode));
                });
        }

        /// <summary>キャンセルボタンを無効にし，対戦相手が揃うのを待つ</summary>
        public void LockScreen()
        {
            // Cleared first, so a resume after this point no longer cancels matching.
            onAppPause = null;

            cancelButton.gameObject.SetActive(false);

            // okButton.enabled tests the Button component, not its GameObject; when the component
            // is disabled the GameObject is left as it is.
            if (okButton.enabled)
            {
                okButton.gameObject.SetActive(false);
            }

            // Set before the animation starts, so a close request that arrives before the BGM
            // change completes waits in CloseLoadingScreenAnimation.
            needWaitBGM = true;

            // Runs once on the next animation event: enlarges the message text to say an opponent
            // was found and switches to the battle match BGM.
            animatorHelper.AddAnimationEventOneTimeListener(
                () =>
                {
                    messageAreaText.text = "対戦相手が見つかりました！そのままの状態でお待ちください。";
                    messageAreaText.fontSize = 52;
                    var future = OneSceneSingletonMonoBehaviour<SoundManager>.Instance.ChangeBGMWithoutOverlap(BGMConst.BattleMatchBGM, 1.0f);
                    StartCoroutine(future.CoComplete(result =>
                    {
                        // Unity's overloaded == is true for a destroyed object, so the callback
                        // does nothing once the screen is gone.
                        if (this == null)
                        {
                            return;
                        }

                        // A defined result clears the flag after a further 1.4 seconds; a failed
                        // or undefined result clears it at once, so a failed BGM change does not
                        // hold the close.
                        if (result.Success && result.Result.IsDefined)
                        {
                            this.WaitForSeconds(1.4f).Execute(() =>
                            {
                                if (this == null)
                                {
                                    return;
                                }

                                needWaitBGM = false;
                            });
                        }
                        else
                        {
                            needWaitBGM = false;
                        }
                    }));
                });

            // The trigger is set after the listener is registered, and ChangeToLoading also
            // disables the cancel button.
            animatorHelper.animator.SetTrigger("ChangeWindow");
            ChangeToLoading();
        }

        protected void Start()
        {
            if (paperTransform != null)
            {
                // The created paper window is moved to the first sibling so it draws behind
                // paperTransform's other children.
                var paper = PaperWindowInstantiater.CreateWindow(paperTransform);
                paper.SetAsFirstSibling();
            }
        }

        private void Init()
        {
            // Builds the tile pattern background from the prefab under backgroundTransform.
            var tilePattern = CommonUIInstantiater.CardUIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundTransform);
        }

        /// <summary>
        /// CancelAction is assigned before Init, and the Init*Screen routines overwrite it
        /// afterwards, so this parameter lasts only for callers that create the screen directly.
        /// </summary>
        public static MatchMakeWaitingScreen CreateMatchMakeWaitingScreen(Action cancelAction = null)
        {
            var screen = CreateLoadingScreen<MatchMakeWaitingScreen>(PrefabPath);
            screen.CancelAction = cancelAction;
            screen.Init();
            return screen;
        }

        /// <summary>
        /// Stores the code for the share messages and OnFailedWaitingCode, then enables both share
        /// buttons.
        /// </summary>
        public void SetRoomCodeText(string code)
        {
            roomCode = code;
            roomCodeText.text = code;
            lineButton.Disabled = false;
            twitterButton.Disabled = false;
        }

        /// <summary>
        /// Empty or null input returns "-1"; otherwise the text is returned untrimmed and
        /// unchecked, e.g. "1234" gives "1234".
        /// </summary>
        public string GetRoomCodeForJoinRoom()
        {
            if (roomCodeInput.text.IsNullOrEmpty())
            {
                return "-1";
            }

            return roomCodeInput.text;
        }

        /// <summary>
        /// Unity calls this on pause and resume; it forwards to onAppPause, which only the multi
        /// screen sets.
        /// </summary>
        protected void OnApplicationPause(bool pauseStatus)
        {
            Debug.LogFormat("#Pause# onAppPause: {0}", pauseStatus);
            onAppPause.SafeCall(pauseStatus);
        }

        protected void OnAppPauseOnWaitingMulti(bool pauseStatus)
        {
            // Acts only on resume (pauseStatus false): leaves twin mode, stops the multi request
            // and coroutine, and shows a cancelled dialog whose OK completes and closes loading.
            if (!pauseStatus)
            {
                OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapSceneAndExit(this);

                if (currentMatchingCoroutine != null)
                {
                    SingletonMonoBehaviour<MatchMakingNetworkController>.GetInstance(gameObject.scene).StopMultiRequest(null);
                    StopCoroutine(currentMatchingCoroutine);
                    currentMatchingCoroutine = null;
                }

                PopUp.OpenDialog("対戦をキャンセルしました", gameObject.scene, () => { OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading(); });

                // Cleared so that later resumes do nothing.
                onAppPause = null;

                if (okButton.IsActive())
                {
                    okButton.interactable = true;
                }
                cancelButton.interactable = true;
            }
        }

        /// <summary>
        /// Runs whichever handler the init routine installed in CancelAction.
        /// </summary>
        public void OnCancelClick()
        {
            cancelAction.SafeCall();
        }

        public void OnLineClick()
        {
            // Embeds roomCode; if no code was set the interpolation leaves that part empty.
            string message = $"パズルオブエンパイア\n対戦相手募集！\n対戦コード:{roomCode}";

            // Success does nothing; not-available and error results open a dialog in the screen's
            // scene.
            SocialWorker.PostLine(message, string.Empty, result =>
            {
                Debug.Log("LINE Result: " + result);
                switch (result)
                {
                    case SocialWorkerResult.Success:
                        break;
                    case SocialWorkerResult.NotAvailable:
                        CommonDialog.OpenDialog("LINEアプリが見つかりませんでした", gameObject.scene);
                        break;
                    case SocialWorkerResult.Error:
                        CommonDialog.OpenDialog("LINEメッセージを送信できませんでした", gameObject.scene);
                        break;
                }
            });
        }

        public void OnTwitterClick()
        {
            // Same flow as OnLineClick, with a hashtag and Twitter-specific dialogs.
            string message = $"パズルオブエンパイア対戦相手募集！\n対戦コード:{roomCode}\n#パズエン対戦";

            SocialWorker.PostTwitter(message, string.Empty, result =>
            {
                Debug.Log("TwitterResult: " + result);
                switch (result)
                {
                    case SocialWorkerResult.Success:
                        break;
                    case SocialWorkerResult.NotAvailable:
                        CommonDialog.OpenDialog("Twitterアプリが見つかりませんでした", gameObject.scene);
                        break;
                    case SocialWorkerResult.Error:
                        CommonDialog.OpenDialog("ツイートできませんでした", gameObject.scene);
                        break;
                }
            });
        }

        /// <summary>ローディングが終わったときに呼ばれる</summary>
        private void OnSuccess(BattleSceneArgument nextSceneArg)
        {
            // LockScreen runs first to hide cancel and set needWaitBGM, then twin mode is exited
            // and the battle scene's BattleStarter gets PostLoad.
            LockScreen();
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ExitTwinMode();

            // FindObjectOfType searches all loaded scenes, which lets it reach the Battle scene
            // loaded through the twin swap.
            var battleStarter = GameObject.FindObjectOfType<BattleStarter>();
            battleStarter.PostLoad();
        }

        /// <summary>対戦コード入力に対して対戦が開始できなかったとき</summary>
        private void OnFailedInputCode()
        {
            if (currentMatchingCoroutine != null)
            {
                StopCoroutine(currentMatchingCoroutine);
                currentMatchingCoroutine = null;
            }

            if (okButton.IsActive())
            {
                okButton.interactable = true;
            }

            cancelButton.interactable = true;
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapSceneAndExit(this, null, null, () => { OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading(); });
        }

        /// <summary>対戦コード入力完了を待つ状態で対戦が開始できなかったとき</summary>
        private void OnFailedWaitingCode()
        {
            // The server stop request is sent only when a coroutine is running and a room code has
            // been set.
            if (currentMatchingCoroutine != null)
            {
                if (!roomCode.IsNullOrEmpty())
                {
                    SingletonMonoBehaviour<MatchMakingNetworkController>.GetInstance(gameObject.scene).StopCodeRequest(roomCode, null);
                }

                StopCoroutine(currentMatchingCoroutine);
                currentMatchingCoroutine = null;
            }

            if (okButton.IsActive())
            {
                okButton.interactable = true;
            }

            cancelButton.interactable = true;
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapSceneAndExit(this, null, null, () => { OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading(); });
        }

        /// <summary>multiで失敗したとき</summary>
        private void OnMultiFailed()
        {
            CancelMulti();
        }

        /// <summary>
        /// Shared by cancel and non-timeout errors in multi: stops the multi request and coroutine,
        /// restores the buttons, and swaps back out of twin mode.
        /// </summary>
        private void CancelMulti()
        {
            if (currentMatchingCoroutine != null)
            {
                SingletonMonoBehaviour<MatchMakingNetworkController>.GetInstance(gameObject.scene).StopMultiRequest(null);
                StopCoroutine(currentMatchingCoroutine);
                currentMatchingCoroutine = null;
            }

            if (okButton.IsActive())
            {
                okButton.interactable = true;
            }

            cancelButton.interactable = true;
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapSceneAndExit(this, null, null, () => { OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading(); });
        }

        /// <summary>
        /// Returns a closure instead of acting at once; calling it stops the current request and
        /// coroutine, restores the buttons and starts a new LoadBattle with the same argument and
        /// handlers, including a fresh OnFailedMatching, so each timeout starts another attempt
        /// with no retry count kept here.
        /// </summary>
        private Action RetryMatchMaking(MatchMakingArgumentMulti matchMakingArgument, BattleSceneArgumentMulti arg)
        {
            return () =>
            {
                // リトライ処理
                Debug.Log("#multi# Retry matchmaking");

                if (currentMatchingCoroutine != null)
                {
                    SingletonMonoBehaviour<MatchMakingNetworkController>.GetInstance(gameObject.scene).StopMultiRequest(null);
                    StopCoroutine(currentMatchingCoroutine);
                    currentMatchingCoroutine = null;
                }

                if (okButton.IsActive())
                {
                    okButton.interactable = true;
                }

                cancelButton.interactable = true;

                currentMatchingCoroutine = StartCoroutine(
                    SingletonMonoBehaviour<MatchMakingRootMulti>.GetInstance(gameObject.scene).LoadBattle(
                        arg,
                        () => OnSuccess(arg),
                        OnMultiFailed,
                        OnFailedMatching(this, matchMakingArgument, arg)));
            };
        }

        /// <summary>
        /// Captures screen and does nothing once it compares equal to null. PairingRequestTimeOut
        /// and OpponentParingAcceptTimeOut restart matching; any other code goes to NetworkMaster's
        /// OnAPIError with OnMultiFailed as the callback.
        /// </summary>
        private static Action<ErrorCode> OnFailedMatching(MatchMakeWaitingScreen screen, MatchMakingArgumentMulti matchMakingArgument, BattleSceneArgumentMulti arg)
        {
            return (errorCode) =>
            {
                Debug.LogFormat("#multi# Pairing request failed: {0}", errorCode);

                if (screen != null)
                {
                    if (errorCode == ErrorCode.PairingRequestTimeOut)
                    {
                        screen.RetryMatchMaking(matchMakingArgument, arg)();
                        return;
                    }
                    else if (errorCode == ErrorCode.OpponentParingAcceptTimeOut)
                    {
                        screen.RetryMatchMaking(matchMakingArgument, arg)();
                        return;
                    }
                    else
                    {
                        NetworkMaster.Instance.OnAPIError(errorCode, () => { screen.OnMultiFailed(); });
                        return;
                    }
                }
            };
        }

        protected override IEnumerator CloseLoadingScreenAnimation()
        {
            // Yields one frame at a time until needWaitBGM clears, then runs the base close
            // animation.
            while (needWaitBGM)
            {
                yield return null;
            }

            yield return base.CloseLoadingScreenAnimation();
        }

        /// <summary>
        /// Same layout as ChangeToWaitingOpponent with a loading message; cancel becomes
        /// non-interactable, which also makes IsCancelable false.
        /// </summary>
        private void ChangeToLoading()
        {
            paperTransform.gameObject.SetActive(false);
            tipsCanvasGroup.alpha = 1;
            indicator.gameObject.SetActive(true);
            messageText.text = "ロード中";
            okButton.gameObject.SetActive(false);
            cancelButton.interactable = false;
            createRoomObject.SetActive(false);
            joinRoomObject.SetActive(false);
        }

        /// <summary>ロードが終わり，対戦相手の準備完了を待つ画面</summary>
        public void ChangeToWaitingOpponent()
        {
            paperTransform.gameObject.SetActive(false);
            tipsCanvasGroup.alpha = 1;
            indicator.gameObject.SetActive(true);
            messageText.text = "相手のロードを待っています";
            okButton.gameObject.SetActive(false);
            cancelButton.interactable = false;
            createRoomObject.SetActive(false);
            joinRoomObject.SetActive(false);
        }

        /// <summary>
        /// Back input cancels only while the cancel button is usable, and the method returns false
        /// in every case.
        /// </summary>
        public override bool OnSystemBackInSceneTransitioning()
        {
            if (IsCancelable)
            {
                OnCancelClick();
            }

            return false;
        }
    }

    /// <summary>
    /// Each handler shows a dialog through a dialogTaskSystem DontRetry call; all except OnAPIError
    /// then replace the scene with the title, and OnNewerClientAvailable does so only when an
    /// update is possible.
    /// </summary>
    public class MatchMakingAPIObserver : InstantBasicAPIObserver
    {
        /// <summary>
        /// Shown only for bad-request result codes that are not ErrorCode members.
        /// </summary>
        private static readonly string ErrorMessage = "エラーが発生しました。\nタイトル画面に戻ります。";

        public override void OnAPIError(ErrorCode errorCode, System.Action callback = null)
        {
            // Passes the caller's callback on and changes no scene.
            this.dialogTaskSystem.DontRetryWithDialog("api", errorCode, callback);
        }

        public override Option<Future<Response>> OnNewerClientAvailable(Response res)
        {
            var path = res.request.uri.ToString();
            return this.dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.UnacceptableVersion, () =>
            {
                // When no update is possible the dialog closes without a scene change.
                if (ClientUpdater.CanUpdate())
                {
                    this.ReplaceSceneToTitle(new Belretec.Title.TitleSceneArgument(ClientUpdater.Update));
                }
            });
        }

        public override Option<Future<Response>> OnNewerResourceAvailable(Response res)
        {
            var path = res.request.uri.ToString();
            return this.dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.DifferentResourceVersion, () =>
            {
                this.ReplaceSceneToTitle();
            });
        }

        public override bool IsSkipResourceCheck()
        {
            return false;
        }

        public override Option<Future<Response>> OnMaintenanceMode(Response res, string url, string message)
        {
            // The maintenance UI's close action replaces the scene with the title before calling
            // onOk, which completes the dialog task.
            return this.dialogTaskSystem.DontRetryWithAnyDialog((onOk) =>
            {
                var maintenance = MaintenanceUI.Open(gameObject.scene, () =>
                {
                    this.ReplaceSceneToTitle();
                    onOk.SafeCall();
                });
                maintenance.Init(url, message, res.status == 599);
            });
        }

        public override Option<Future<Response>> OnNetworkError(Response res)
        {
            var path = res.request.uri.ToString();
            return this.dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () =>
            {
                this.ReplaceSceneToTitle();
            });
        }

        public override Option<Future<Response>> OnServerError(Response res)
        {
            var path = res.request.uri.ToString();
            // Server errors are shown with the NetworkError code, the same as network errors.
            return this.dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () =>
            {
                this.ReplaceSceneToTitle();
            });
        }

        public override Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message)
        {
            // Enum.IsDefined tests the int against ErrorCode members: a matching value shows that
            // code's dialog, any other value shows the server message with ErrorMessage.
            var isErrorCode = Enum.IsDefined(typeof(ErrorCode), resultCode);

            if (isErrorCode)
            {
                var code = (ErrorCode)resultCode;
                var path = res.request.uri.ToString();
                return this.dialogTaskSystem.DontRetryWithDialog(path, code, () =>
                {
                    this.ReplaceSceneToTitle();
                });
            }
            else
            {
                return this.dialogTaskSystem.DontRetryWithDialog(resultCode, message, ErrorMessage, () =>
                {
                    this.ReplaceSceneToTitle();
                });
            }
        }

        public override Option<Future<Response>> OnBanned(Response res)
        {
            return this.dialogTaskSystem.DontRetryWithAnyDialog((onOk) =>
            {
                // The banned UI returns to the title and then calls onOk when closed.
                var _ = AccountBannedUI.Open(gameObject.scene, () =>
                {
                    this.ReplaceSceneToTitle();
                    onOk.SafeCall();
                });
            });
        }

        public override Option<Future<Response>> OnNetworkingFailure(HttpClient client, Elrezo.Json.Jsonizer jsonizer,
            HttpMethod method, string path, object bodyObject, Action<Future> callback
        )
        {
            // Only the path is used; the failed request's client, method and body are not resent.
            return this.dialogTaskSystem.DontRetryWithDialog(path, ErrorCode.NetworkError, () =>
            {
                this.ReplaceSceneToTitle();
            });
        }
    }
}
