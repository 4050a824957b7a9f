/*
 * Sets up a battle scene in two phases, each driven by a sequential animation collection. PreLoad
 * reads the battle scene argument, hides the cameras, waits until this scene is active and
 * refreshes the user cache. It then builds the pre-settings and creates the factories,
 * controllers, GUI, self player, field and unit pool, queueing their animation blocks in a second
 * collection that runs after every step and finally sets preLoadFinished. PostLoad waits on that
 * flag, builds battle-type-dependent post-settings and initializes battle values, network, random,
 * opponent, terrain, squares and introduction. It then closes the loading screen, starts the BGM,
 * re-enables the cameras and begins the controller. The settingsPre and settingsPost fields carry
 * state between steps, so each step must run after the step that fills what it reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Common.Cache;
using Belretec.Network;
using Elrezo;

namespace Belretec.Battle
{
    /// <summary>
    /// Scene starter whose StartScene launches loading; the serialized singletons object is the
    /// shared container that every step below fills in and reads back.
    /// </summary>
    public class BattleStarter : MonoBehaviour, Common.ISceneStarter
    {
        public Singletons Singletons { get { return this.singletons; } }
        [SerializeField]
        private Singletons singletons;
        public Scene Scene { get { return this.gameObject.scene; } }

        /// <summary>
        /// Cameras switched off at the start of PreLoad and switched back on only once the loading
        /// screen has closed; null entries are skipped both times.
        /// </summary>
        [SerializeField]
        private Camera[] cameras;

        /// <summary>
        /// Report objects handed to the result controller during PostLoad; Room battles destroy
        /// them all and clear the array first.
        /// </summary>
        public BattleReports battleReports;

        public Test.DebugButton debugButton;

        /// <summary>
        /// Filled by an early PreLoad step and read by later PreLoad steps and throughout PostLoad;
        /// being a struct it is replaced as a whole, not updated in place.
        /// </summary>
        private BattleSettingsPre settingsPre;
        private BattleSettingsPost settingsPost;

        /// <summary>
        /// Gate between the phases: set only after the pre steps and their queued animations have
        /// all finished, and polled by the first PostLoad step.
        /// </summary>
        private bool preLoadFinished;

        private void Awake()
        {
            // Reset on wake so a waiting PostLoad cannot pass before this instance's PreLoad
            // completes.
            this.preLoadFinished = false;
        }

        public void StartScene()
        {
            this.PreLoad();
        }

        public void PreLoad()
        {
            // The argument is looked up by the battle scene path; if it is absent nothing is
            // queued and the editor is paused.
            Option<BattleSceneArgument> arg0 = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetSceneArg<BattleSceneArgument>(ScenePath.Battle);
            if (!arg0.IsDefined)
            {
                Debug.LogError("Battle parameters not received at Start!");
                Debug.Break();
                return;
            }
            var arg = arg0.Value;

            // Steps run strictly in order; a step that takes a callback holds the chain until it
            // calls that callback.
            var pre = new AnimationBlockLibrary.SequentialAnimationCollection();

            // Factories初期化開始から先のアニメーションを受け取るコレクション
            var ani = new AnimationBlockLibrary.SequentialAnimationCollection();

            // カメラinactive
            pre.Add(() =>
            {
                // Hidden so nothing is rendered while the scene is still being assembled.
                foreach (var c in this.cameras)
                {
                    if (c != null)
                        c.enabled = false;
                }
            });

            // SceneManagerでActive Sceneに設定されるまで待つ
            pre.Add(this.WaitForCondition(() => { return this.gameObject.scene == SceneManager.GetActiveScene(); }));

            /* キャッシュ更新　(待て) */
            if (arg.battleType != BattleType.Tutorial)　// チュートリアルはキャッシュを参照しないのでスキップ
                pre.Add(this.UpdateCaches());

            /* Settings取得 */
            pre.Add(() =>
            {
                // Runs after the cache step so the user info cache read inside may already hold a
                // fresh name and rate; controller creation below reads settingsPre.battleType, so
                // this step must stay ahead of it.
                this.settingsPre = CreateBattleSettingsPre(arg, this.Singletons);
            });

            /* 固定の状況報告送信 */
            pre.Add(() =>
            {
                this.BattleReportInit(arg);
            });

            /* Factories初期化 (待て) */
            pre.Add(this.CreateFactories());

            /* ControllerとResultController 初期化 (待て)*/
            pre.Add(callback => this.CreateControllerAndResultController(arg).Execute(callback));

            /* BattleGUI初期化(Introductionまで) */
            pre.Add(() =>
            {
                // The GUI init is not run here but queued, so it happens only after all pre steps
                // have finished.
                ani.Add(this.InitBattleGUI());
            });

            /* 自プレイヤー生成 (待て) */
            pre.Add(callback =>
            {
                // Uses selfPlayerInitInfo from the settings step; the chain resumes only once the
                // player's animation block has arrived and been queued.
                this.Singletons.players.InitSelfPlayer(this.Singletons, this.settingsPre.selfPlayerInitInfo, ab =>
                {
                    ani.Add(ab);
                    callback.Invoke();
                });
            });

            /* フィールド初期化 (待て) */
            pre.Add(callback => CreateField().Execute(callback));

            /* 盤面初期化 */
            pre.Add(() => this.Singletons.field.InitLogical(this.Singletons));

            /* ユニットプール */
            pre.Add(() => ani.Add(this.Singletons.unitSpawner.PoolSoldiers(Singletons.field.Width * Singletons.field.Height * 3, Singletons)));

            /* 押し出しカウンター */
            pre.Add(() => this.Singletons.pushPowerCounter = Factories.Instance.factory.PushPowerCounter());

            // Runs every pre step, then the queued animations, and only then sets the flag. The
            // pool step above asks for three soldiers per square of the field created earlier,
            // e.g. 180 for a 10 by 6 field.
            pre.Execute(() =>
            {
                ani.Execute(() =>
                {
                    this.preLoadFinished = true;
                });
            });
        }

        public void PostLoad()
        {
            Debug.Log("PostLoad called");
            // Logs stay squelched for the rest of loading and are unsquelched by the last queued
            // animation, just before the controller begins.
            Debug.SquelchLogs = true;

            // SceneArgument再取得
            Option<BattleSceneArgument> arg0 = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetSceneArg<BattleSceneArgument>(ScenePath.Battle);
            var arg = arg0.Value;

            var post = new AnimationBlockLibrary.SequentialAnimationCollection();

            // Collects the animation blocks produced by the post steps; it runs only after every
            // post step is done and ends by starting the controller.
            var ani = new AnimationBlockLibrary.SequentialAnimationCollection();

            /* preLoadFinished待ち */
            post.Add(this.WaitForCondition(() => this.preLoadFinished));

            post.Add(() => Debug.Log("PostLoad started"));

            // Needs settingsPre from PreLoad, which is why it follows the wait on preLoadFinished.
            post.Add(() => this.settingsPost = CreateBattleSettingsPost(arg, this.settingsPre, this.Singletons));

            post.Add(() =>
            {
                // IsAIBattle holds for every type except League and Room; the cast below yields a
                // usable value only if battle values are single-player values in that case, since
                // `as` gives null otherwise.
                this.Singletons.InitBattleValues(this.settingsPre.IsAIBattle);

                this.Singletons.battleValues.aiParameterId = this.settingsPost.aiParameterId;

                if (this.settingsPre.IsAIBattle)
                {
                    BattleValuesSingle singleValue = this.Singletons.battleValues as BattleValuesSingle;
                    // AI対戦時は Null 考えられない
                    singleValue.stageId = this.settingsPost.stageId.Value;
                }

                this.Singletons.battleValues.turnTime = this.settingsPost.turnTime;

                this.Singletons.battleValues.decideButtonEnabled = this.settingsPre.decideButtonEnabled;

                // チュートリアルは除く
                if (this.settingsPre.battleType != BattleType.Tutorial)
                {
                    // Analyzer is enabled only outside the tutorial; single battles pass the stage
                    // as well, multi battles only the battle id.
                    this.Singletons.EnableAnalyzer();
                    if (this.settingsPre.IsAIBattle)
                    {
                        this.Singletons.battleAnalyzer.InitSingle(this.settingsPost.battleId, this.settingsPost.stageId.Value);
                    }
                    else
                    {
                        this.Singletons.battleAnalyzer.InitMulti(this.settingsPost.battleId);
                    }
                }
            });

            // battleId is the status id for Stage and Tutorial and the multiplayer battle id for
            // League and Room.
            post.Add(() => this.Singletons.networkController.Init(this.settingsPost.battleId));

            post.Add(() =>
            {
                // League and Room pass the seed from their argument, Tutorial always passes 0, and
                // Stage leaves it null so the parameterless Init runs.
                if (this.settingsPost.randomSeed.HasValue)
                    this.Singletons.random.Init(this.settingsPost.randomSeed.Value);
                else
                    this.Singletons.random.Init();	// randomSeedがない場合は内部で指定

            });

            // Completes player setup using the side from settingsPost; the chain waits until the
            // opponent's animation block is queued.
            post.Add(callback => this.Singletons.players.InitOpponentPlayerAndFinish(this.settingsPost.playerIsLeft, this.settingsPost.opponentPlayerInitInfo, ab =>
            {
                ani.Add(ab);
                callback.Invoke();
            }));

            /* Controller初期化(透明オブジェ) */
            post.Add(() =>
            {
                // Controller init is queued as an animation, while result controller init runs
                // right away with the reports and the self deck's cards.
                ani.Add(this.Singletons.controller.Init(this.Singletons));
                // キャラアイコン画像取得を始める
                this.Singletons.battleResultController.Init(this.Singletons, this.battleReports, arg.selfDeck.cards);
            });

            /* 地形 (待て) */
            post.Add(callback => CreateTerrain().Execute(callback));

            /* attackAreaの準備 */
            post.Add(() => { Factories.Instance.highlightCache.Prepare(this.singletons.field.AttackAreaCanvas.transform); });

            /* ワールドマップ初期化 */
            post.Add(() =>
            {
                // ここで呼び出したくないが...
                this.Singletons.field.InitSquares(() =>
                {
                    // The visual init gets the inverse of SelfIsLeft; it and the wall redraw are
                    // queued inside the squares callback, so they join the collection only once
                    // the squares are ready.
                    ani.Add(this.Singletons.field.InitVisual(!this.Singletons.players.SelfIsLeft));

                    // 壁初期化
                    var cso = this.singletons.field.GetCurrentSquareOwnerships();
                    // Ownerships are captured when the squares callback runs, and the later redraw
                    // uses that snapshot rather than a fresh read.
                    ani.Add(() =>
                    {
                        this.singletons.field.FieldWallsRedraw(cso);
                    });
                });
            });

            /* Introduction初期化 */
            post.Add(() =>
            {
                // Needs both players' init info, so it sits after both settings are built.
                ani.Add(this.InitBattleIntroduction(this.settingsPre.selfPlayerInitInfo, this.settingsPost.opponentPlayerInitInfo));
            });

            post.Add(() =>
            {
                // A set, so an image path shared by several captains is passed only once.
                var spriteSet = new HashSet<string>();
                foreach (var captain in this.Singletons.players.AllCaptains)
                {
                    spriteSet.Add(captain.CardData.CardHeroThumbnailImagePath);
                    spriteSet.Add(captain.CardData.CardDetailImagePath);
                }
                // Marks the thumbnail and detail images of every captain on both sides to be kept.
                Common.AssetBundleYard.CardYard.Instance.SetKeepObjects(spriteSet);
            });

            // PushStorage読み込みと、結果画面のためにlobby.FrontLinePushStorageのキャッシュ作成スタート
            post.Add(() =>
            {
                FrontLinePushStorage.Instance.GetAll();
            });

            post.Add(() =>
            {
                // BGM start and camera re-enable are grouped into one block that runs together
                // once loading closes.
                var tmpAnim = new AnimationBlockLibrary.SequentialAnimationCollection();

                // BGM。バトル種別やステージによって変えられる
                tmpAnim.Add(this.InitBGM());

                // Cameraをactiveに戻す
                tmpAnim.Add(() =>
                {
                    foreach (var c in this.cameras)
                    {
                        if (c != null)
                            c.enabled = true;
                    }
                });

                // ローディングアニメ終了
                ani.Add(CloseLoadingAnim(tmpAnim));
            });

            post.Execute(() =>
            {
                // アニメコレクションを開始する
                ani.Add(() =>
                {
                    // Appended last, so it runs after every other queued animation and just before
                    // the controller begins.
                    Debug.SquelchLogs = false;
                });
                ani.Execute(() =>
                {
                    this.Singletons.controller.Begin();
                });
            });
        }

        // PreLoad時のセーブデータ依存の設定を取得
        static BattleSettingsPre CreateBattleSettingsPre(BattleSceneArgument arg, Singletons singletons)
        {
            // Starts from zeroed fields; every field read later is assigned below.
            var pre = default(BattleSettingsPre);

            // playerName
            string playerName = null;
            int? selfRate = null;

            pre.battleType = arg.battleType;
            pre.decideButtonEnabled = arg.decideButtonEnabled;

            // captainInfo
            var captainInfos = new List<BattleCaptainInfo>();
            // One captain info per deck card, in deck order, combining the owned card's id and exp
            // with the deck slot's color.
            for (int i = 0; i < arg.selfDeck.cards.Count; ++i)
            {
                var deckCard = arg.selfDeck.cards[i];
                // The option value is read directly, so every deck card's owned card is expected
                // to be in the cache.
                var ownedCard = OwnedCardsCache.Instance.SafeGetById(deckCard.ownedCardId).Value;
                captainInfos.Add(new BattleCaptainInfo(ownedCard.cardId, (UnitColor)deckCard.color, ownedCard.exp));
            }

            var selfPlacements = BattleFormation.Create(arg.selfDeck.GetInitPlacements());

            // userName, selfRate
            {
                // Outside the tutorial the name comes from the user info cache, falling back to
                // the login name with an error log; the tutorial takes it from its own argument.
                if (pre.battleType != BattleType.Tutorial)
                {
                    var result = UserInfoCache.Instance.SafeGet();
                    if (result.IsDefined)
                    {
                        playerName = result.Value.userInfo.userName;
                    }
                    else
                    {
                        Debug.LogError("cannot get userInfo. use UserName from LoginData");
                        playerName = NetworkMaster.Instance.LoginData.UserName;
                    }
                }
                else
                {
                    playerName = (arg as BattleSceneArgumentTutorial).selfName;
                }

                // 時間内にキャッシュ更新がなかった場合rateが取得できずnullになる
                var ownResult = UserInfoCache.Instance.SafeGet();
                // Rate is read from the same cache for every battle type, tutorial included; only
                // the warning is skipped for the tutorial, whose cache update step never runs.
                if (ownResult.IsDefined)
                {
                    selfRate = ownResult.Value.userInfo.rate;
                }
                else
                {
                    if (pre.battleType != BattleType.Tutorial)
                        Debug.LogWarning(StringExtension.Fmt("{0} is not updated cache.", typeof(UserInfoCache).Name));

                    selfRate = null;
                }
            }

            // Binds the self GUI from singletons, so battleGUI must already exist when this
            // PreLoad step runs.
            pre.selfPlayerInitInfo = new Player.PlayerInitInfo(playerName, selfRate, singletons.battleGUI.selfGUI, captainInfos, selfPlacements);

            return pre;
        }

        // PreLoad時のセーブデータ依存の設定と、SceneArgの更新で見込まれる上記情報合計で必要になる設定を取得
        static BattleSettingsPost CreateBattleSettingsPost(BattleSceneArgument arg, BattleSettingsPre settingsPre, Singletons singletons)
        {
            var post = default(BattleSettingsPost);

            int? opponentRate = null;

            post.aiParameterId = arg.aiParameterId;

            // turnTime
            if (arg.turnTime > 0)
                post.turnTime = arg.turnTime;
            else
            {
                // A zero or negative turn time, e.g. 0 or -5, is replaced by 15.
                Debug.LogWarning("Turn time is not more than 0!");
                post.turnTime = 15;
            }

            // captainInfo
            var opponentCaptainInfos = arg.opponentCaptainInfos;

            var opponentPlacements = BattleFormation.Create(arg.opponentInitPlacements);

            var opponentName = arg.opponentName;
            post.playerIsLeft = arg.playerIsLeft;

            // opponentRateならびにbattleIdなどの上書き
            switch (settingsPre.battleType)
            {
                // A battle type not listed here leaves battleId at 0 and randomSeed, stageId and
                // opponentRate null.
                case BattleType.Stage:
                    var singleArg = arg as BattleSceneArgumentSingle;
                    post.battleId = singleArg.statusId;
                    opponentRate = null;
                    post.randomSeed = null;
                    post.stageId = singleArg.stageId;
                    break;
                case BattleType.League:
                    var mulArg = arg as BattleSceneArgumentMulti;
                    post.battleId = mulArg.battleId;
                    opponentRate = mulArg.opponentRate;
                    post.randomSeed = mulArg.randomSeed;
                    post.stageId = null;
                    break;
                case BattleType.Room:
                    // Room shares the League branch: battle id, opponent rate and seed from the
                    // multiplayer argument, and no stage.
                    goto case BattleType.League;
                case BattleType.Tutorial:
                    var tutorialArg = arg as BattleSceneArgumentTutorial;
                    opponentRate = null;
                    post.battleId = tutorialArg.statusId;
                    // A fixed seed, so every tutorial run is initialized with the same value.
                    post.randomSeed = 0;
                    post.stageId = tutorialArg.stageId;
                    break;
            }

            // Opponent info binds the opponent GUI and uses placements built from the argument's
            // initial placements.
            post.opponentPlayerInitInfo = new Player.PlayerInitInfo(opponentName, opponentRate, singletons.battleGUI.opponentGui, opponentCaptainInfos, opponentPlacements);

            return post;
        }

        private void BattleReportInit(BattleSceneArgument arg)
        {
            // Only Room battles clear the reports: each is destroyed and the array replaced by an
            // empty one, so the result controller later receives none.
            if (arg.battleType == BattleType.Room)
            {
                foreach (var report in this.battleReports.reports)
                {
                    report.Destroy();
                }
                this.battleReports.reports = new ReportBehaviour[] { };
            }
        }

        private AnimationBlockLibrary.AnimationBlock UpdateCaches()
        {
            // The coroutine starts only when the block executes, not when it is created; the chain
            // resumes once the update reports back, whatever it returns.
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                this.StartCoroutine(UserInfoCache.Instance.UpdateCache(obj => callback()));
            });
        }


        private AnimationBlockLibrary.AnimationBlock CreateFactories()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                this.StartCoroutine(Factories.CreateCR(c => callback.Invoke()));
            });
        }

        private AnimationBlockLibrary.AnimationBlock CreateControllerAndResultController(BattleSceneArgument arg)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // Reads settingsPre, so the settings step must have run first; a type not listed
                // leaves both controllers unset but still calls back.
                switch (this.settingsPre.battleType)
                {
                    case BattleType.Stage:
                        this.Singletons.controller = SingleplayerController.Create();
                        this.Singletons.battleResultController = SingleplayerBattleResultController.Create();
                        break;
                    case BattleType.League:
                        this.Singletons.controller = MultiplayerController.Create();
                        this.Singletons.battleResultController = MultiplayerBattleResultController.Create();
                        break;
                    case BattleType.Room:
                        goto case BattleType.League;
                    case BattleType.Tutorial:
                        this.Singletons.controller = Battle.Tutorial.TutorialController.Create();
                        var tutorialArg = arg as BattleSceneArgumentTutorial;
                        // The tutorial result controller is created with the first captain named
                        // in the tutorial argument.
                        this.Singletons.battleResultController = Battle.Tutorial.TutorialBattleResultController.Create(tutorialArg.firstCaptain);
                        break;
                }
                callback();
            });
        }

        private AnimationBlockLibrary.AnimationBlock InitBattleGUI()
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                this.Singletons.battleGUI.Init(this.Singletons);
                // The debug button is hidden as part of the same deferred GUI init.
                this.debugButton.Hide();
            });
        }

        private AnimationBlockLibrary.AnimationBlock InitBGM()
        {
            // Chosen when the PostLoad step builds this block, after battle values exist, and
            // stored there so the later play reads it back.
            Common.Sounds.CriWare.ISoundPlayable bgm;
            if (this.settingsPre.battleType == BattleType.Tutorial)
            {
                bgm = Constants.BGMConst.BattleNormal;
            }
            else if (this.settingsPre.battleType == BattleType.Stage)
            {
                var singleValue = this.Singletons.battleValues as BattleValuesSingle;
                if (singleValue.IsBossStage)
                {
                    bgm = Constants.BGMConst.BattleBoss;
                }
                else
                {
                    bgm = Constants.BGMConst.BattleNormal;
                }
            }
            else if (this.settingsPre.battleType == BattleType.Room)
            {
                // ルームの場合は抽選
                var dice = new Dictionary<Common.Sounds.CriWare.ISoundPlayable, float>();
                // Equal weights of 1 and 1 give normal and boss music a half chance each.
                dice.Add(Constants.BGMConst.BattleNormal, 1);
                dice.Add(Constants.BGMConst.BattleBoss, 1);
                bgm = WeightedRandomDrawer<Common.Sounds.CriWare.ISoundPlayable>.Draw(dice);
            }
            else if (this.settingsPre.selfPlayerInitInfo.rate != null && LeagueStorage.Instance.IsLikelyPromotion(this.settingsPre.selfPlayerInitInfo.rate.Value))
            {
                // プロモーションマッチの場合ランク戦
                bgm = Constants.BGMConst.BattleRank;
            }
            else
            {
                // Reached by League battles not judged a likely promotion, including those whose
                // rate is null because the cache was not updated; same even draw as Room.
                var dice = new Dictionary<Common.Sounds.CriWare.ISoundPlayable, float>();
                dice.Add(Constants.BGMConst.BattleNormal, 1);
                dice.Add(Constants.BGMConst.BattleBoss, 1);
                bgm = WeightedRandomDrawer<Common.Sounds.CriWare.ISoundPlayable>.Draw(dice);
            }

            this.Singletons.battleValues.bgmPath = bgm;

            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                // bgm演奏開始
                Common.Sounds.CriWare.SoundManager.Instance.CrossFadeBGM(this.Singletons.battleValues.bgmPath, 1f, 0);
            });
        }

        private AnimationBlockLibrary.AnimationBlock CreateField()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // The created field is stored in singletons and moved to the world origin before
                // the chain continues; later steps such as the logical init, the unit pool and the
                // terrain read it.
                this.StartCoroutine(Field.CreateCR(f =>
                {
                    this.Singletons.field = f;
                    this.Singletons.field.transform.position = Vector3.zero;
                    callback.Invoke();
                }));
            });
        }

        private AnimationBlockLibrary.AnimationBlock CreateTerrain()
        {
            Common.Storage.BattleFieldData fieldData;
            // Reads settingsPost, which is why the post step creates this block inside its lambda,
            // after the settings step has run.
            switch (settingsPre.battleType)
            {
                case BattleType.League:
                    // League and Room load field data by battle id; Stage, Tutorial and any other
                    // type go through the stage id, using 0 when there is none.
                    fieldData = BattleFieldStorage.Instance.GetPublicModData(settingsPost.battleId);
                    break;
                case BattleType.Room:
                    goto case BattleType.League;
                default:
                    fieldData = GetBattleFieldData(settingsPost.stageId ?? 0);
                    break;
            }

            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                this.StartCoroutine(BattleTerrain.CreateCR(fieldData, bt =>
                {
                    // The terrain is attached to the field created in PreLoad, so that field must
                    // already exist.
                    this.Singletons.field.terrain = bt;
                    callback.Invoke();
                }));
            });
        }

        private Belretec.Common.Storage.BattleFieldData GetBattleFieldData(long stageId)
        {
            // Maps the stage id to its stage, then to its optional group, then to the group's
            // field id; a missing stage or group gives an empty option.
            Option<long> optFieldId = StageStorage.Instance.GetDataById(stageId)
                .FlatMap<long>(stage => stage.StageGroupOpt
                               .Map<long>(groupData => groupData.fieldId));

            if (optFieldId.IsDefined)
            {
                return BattleFieldStorage.Instance.GetDataByFieldId(optFieldId.Value);
            }
            else
            {
                // Without a field id, the first field data in storage is used.
                return BattleFieldStorage.Instance.GetAll().First();
            }
        }

        // fadeBGMはローディングが閉じた時点で動く.
        private AnimationBlockLibrary.AnimationBlock CloseLoadingAnim(AnimationBlockLibrary.AnimationBlock fadeBGM)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // The close is requested first; the coroutine then waits until the controller
                // reports it can close.
                this.Singletons.controller.RequestCloseLoading();

                this.StartCoroutine(this.CloseLoadingAnimCR(fadeBGM, callback));
            });
        }

        private IEnumerator CloseLoadingAnimCR(AnimationBlockLibrary.AnimationBlock fadeBGM, Action callback)
        {
            while (!this.Singletons.controller.CanCloseLoading)
            {
                // Polls once per frame until the controller allows closing.
                yield return null;
            }

            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading(() =>
            {
                // The fade block runs with no callback and is not awaited; the callback continues
                // the animation chain right after it starts.
                fadeBGM.Execute(null);
                callback.SafeCall();
            });
        }

        private AnimationBlockLibrary.AnimationBlock InitBattleIntroduction(Player.PlayerInitInfo selfPlayerInfo, Player.PlayerInitInfo opponentPlayerInfo)
        {
            return this.Singletons.battleGUI.introduction.Init(
                selfPlayerInfo.captainInfos, opponentPlayerInfo.captainInfos,
                selfPlayerInfo.playerName, opponentPlayerInfo.playerName,
                selfPlayerInfo.rate, opponentPlayerInfo.rate);
        }

        // DEBUG THING
        private void RemoveColor(UnitColor color, Option<BattleSceneArgument> arg)
        {
            arg.Value.selfDeck.cards.RemoveAll(card => card.color == ((int)color));
            arg.Value.opponentCaptainInfos.RemoveAll(captain => captain.color == color);
        }

        /// <summary>
        /// Settings known before the opponent exists: battle type, decide button flag and the self
        /// player's init info.
        /// </summary>
        private struct BattleSettingsPre
        {
            public BattleType battleType;
            public bool decideButtonEnabled;

            /// <summary>
            /// True for Stage, Tutorial and any type other than League or Room.
            /// </summary>
            public bool IsAIBattle { get { return this.battleType != BattleType.League && this.battleType != BattleType.Room; } }

            public Player.PlayerInitInfo selfPlayerInitInfo;
        }

        /// <summary>
        /// Settings resolved in PostLoad from the scene argument, depending on the battle type.
        /// </summary>
        private struct BattleSettingsPost
        {
            public long battleId;
            public bool playerIsLeft;
            /// <summary>
            /// Null makes random initialization choose its own seed.
            /// </summary>
            public int? randomSeed;
            public int turnTime;
            public Player.PlayerInitInfo opponentPlayerInitInfo;
            public long? stageId;	// シングル専用
            public long aiParameterId;
        }
    }

}
