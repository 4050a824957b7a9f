/*
 * Drives a Unity canvas for picking a stage within one quest area. It loads the area cloth and map
 * images, starts the area BGM, builds one stage symbol per stage group from downloaded prefabs,
 * and fills the name, cost, clear-mark, face-icon and first-reward widgets for whichever group and
 * stage is selected. Public methods return animation blocks for a caller to compose. LoadAreaMap
 * and LoadStageSymbols zero the alpha of their canvas groups, and ShowAreaMap and ShowStageSymbols
 * later restore it, so each Load must run before its Show. Init must run first because it sets
 * stageArea, which almost every other method reads, and subscribes to the owner's update event,
 * which OnDestroy removes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Belretec.Common;


namespace Belretec.Quest
{
    /// <summary>
    /// ステージ選択画面
    /// </summary>
    public class StageSelectUIRoot : Common.UI.UICanvas.UICanvasBehaviour
    {
        /// <summary>
        /// Both {0} placeholders take group.data.file, so a file value of d1 gives the path
        /// Quest/Stage/d1/d1.
        /// </summary>
        private static readonly string stagePrefabDir = "Quest/Stage/{0}/{0}";

        // Animations ------------
        private static readonly string AppearAnimName = "Appear";         // ステージ選択画面を表示するアニメーション

        // fmt
        private static readonly string turnTimeFormat = "{0}秒";

        // inspector
        [SerializeField]
        private Transform stageIconsTransform = null;

        [SerializeField]
        private Image difficultyImage = null;
        [SerializeField]
        private Image areaClothImage  = null;

        [SerializeField]
        private Image stageMapImage = null;          // ステージ選択画面の下地の画像
        [SerializeField]
        private Text areaName  = null;              // マップ名
        [SerializeField]
        private Text turnTime = null;               // 制限時間

        [SerializeField]
        private Text stageName = null;              // ステージ名
        [SerializeField]
        private Text mainName  = null;
        [SerializeField]
        private Text subName   = null;

        /// <summary>
        /// Shows the selected symbol's card sprite, with a boss frame for boss groups, once
        /// UpdateSelectedStageCR sees the sprite loaded.
        /// </summary>
        [SerializeField]
        private StageFaceIcon stageFaceicon = null;
        /// <summary>
        /// Told the selected stage id and clear flag on each selection change.
        /// </summary>
        [SerializeField]
        private FirstRewardBuilder firstReward = null;

        /// <summary>
        /// Only written when the selected stage's cost is of the Ration treasure type; with any
        /// other type it keeps its previous text.
        /// </summary>
        [SerializeField]
        private Text costRationQuantity = null;

        [SerializeField]
        private Image schoolBadgeImage = null;

        [SerializeField]
        private BackgroundRender backgroundRenderPrefab = null;

        /// <summary>
        /// Handed to every symbol's Init call.
        /// </summary>
        [SerializeField]
        private RectTransform captainNode = null;

        /// <summary>
        /// Active exactly when the selected stage is cleared.
        /// </summary>
        [SerializeField]
        private Image clearImage = null;

        [SerializeField]
        private AnimatorHelper animator = null;

        /// <summary>
        /// Disabled by DisableBattleReadyButton only when new stages are open, and re-enabled by
        /// EnableBattleReadyButton.
        /// </summary>
        [SerializeField]
        private Belretec.Common.UI.Input.ButtonEventTrigger battleReadyButton = null;

        /// <summary>
        /// Keyed by stage group id, one symbol per group, filled as each prefab load finishes;
        /// Dictionary.Add throws if a group id arrives twice.
        /// </summary>
        private Dictionary<long, StageSymbol> stageSymbolDic = new Dictionary<long, StageSymbol>();

        /// <summary>
        /// Until this is true, taps reported by symbols do not change the selection.
        /// </summary>
        protected bool isLoaded = false;

        protected IStageStateOwner stateOwner;

        /// <summary>
        /// When set, its GameObject is destroyed explicitly in OnDestroy.
        /// </summary>
        protected BackgroundRender backgroundRender;
        /// <summary>
        /// Keeps the loaded map sprite; it stays null if the load returns nothing.
        /// </summary>
        protected Sprite            stageSprite;
        /// <summary>
        /// Both canvas groups are assigned only by HideByCanvasGroup, so the Show methods need the
        /// matching Load method first.
        /// </summary>
        protected CanvasGroup       mainCanvasGroup;
        protected CanvasGroup       stageIconsCanvasGroup;

        private int currentDifficulty;

        private StageArea  stageArea;
        /// <summary>
        /// The selection is preset by the four-argument Init, computed by SetDefaultStage, or
        /// replaced by ChangeSelection.
        /// </summary>
        private StageGroup currentStageGroup;
        private Stage      currentStage;

        /// <summary>
        /// Unit bodies are shown only while this is true and no popup is showing.
        /// </summary>
        private bool frontIsStageSelect = false;
        private bool isPopupShowing = false;


        /// <summary>
        /// エリア選択(ステージ選択の最初の画面)
        /// </summary>
        public void Init(IStageStateOwner stateOwner, StageArea area, int difficulty = 0)
        {
            // Must be stored before AddHandler, which subscribes on this owner.
            this.stateOwner = stateOwner;
            // RemoveHandler, called from OnDestroy, is the matching unsubscribe.
            AddHandler();

            this.stageArea        = area;
            // The cloth stays hidden unless the area prefab loads and provides a sprite.
            areaClothImage.enabled = false;

            StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<StageAreaInstantiator>(area.data.AreaPrefabFullPath, (prefabOpt) =>
            {
                if (!prefabOpt.IsNullOrEmpty())
                {
                    var prefab = prefabOpt.Get();

                    areaClothImage.enabled = true;
                    areaClothImage.sprite  = prefab.AreaCloth;
                }
            }));
        }
        
        
        /// <summary>
        /// エリア内のステージ開放状態更新時
        /// </summary>
        public void Init(IStageStateOwner stateOwner, StageArea area, StageGroup group, Stage stage)
        {
            // The stage's difficulty is forwarded, then the selection is preset so
            // IsDefaultSelection matches this stage instead of computing a default.
            this.Init(stateOwner, area, stage.data.difficulty);

            this.currentStageGroup = group;
            this.currentStage      = stage;
        }

        /// <summary>
        /// エリアに入った時のシナリオ。シナリオ終了後にコールバック呼び出し
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock PlayStartScenario()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // An area with no pending start scenario finishes the block at once.
                if (!stageArea.isNeedStartScenario)
                {
                    callback.SafeCall();
                    return;
                }

                var talkData   = new UI.StageAreaTalkRoot.TalkSource(stageArea.data.startScenarioId, stageArea.data.BGM);
                var parentScene = this.gameObject.scene;
                
                UI.StageAreaTalkRoot.OpenTalk(talkData, parentScene,
                    onFinished: () =>
                    {
                        // The flag is saved to local storage and cleared in memory, so later
                        // visits skip the scenario.
                        var startAreaData = new Belretec.Common.Storage.Local.StartQuestAreaScenarioData(stageArea.data.id, true);
                        Belretec.Common.Storage.Local.StartQuestAreaScenarioStorage.Instance.Save(startAreaData);

                        stageArea.isNeedStartScenario = false;
                        callback.SafeCall();
                    },
                    onRetired: () =>
                    {
                        // On retire, the block's callback is not called; the loading screen is
                        // closed instead.
                        SceneTransitionManager.Instance.CompleteAndCloseLoading();
                    });
            });            
        }

        /// <summary>
        /// ステージすべてクリア時のシナリオ。シナリオ終了後にコールバック呼び出し
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock PlayClearScenario()
        {
            // Each group still needing a clear scenario adds one talk block, played one after
            // another in groupList order.
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            stageArea.groupList.ForEach(group =>
            {
                if (!group.isNeedClearScenario)
                {
                    return;
                }

                var scenarioId = group.data.clearScenarioId;

                // A group without a valid scenario id is saved as seen and flagged done with no
                // talk and no block added.
                if ( !Belretec.Common.Storage.BaseStorageData.IsValidId(scenarioId) )
                {
                    var clearAreaData = new Belretec.Common.Storage.Local.ClearQuestGroupScenarioData(group.data.id, true);
                    Belretec.Common.Storage.Local.ClearQuestGroupScenarioStorage.Instance.Save(clearAreaData);

                    group.isNeedClearScenario = false;
                    return;
                }

                anim.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
                {
                    // The talk plays over the area's BGM, not a group-specific track.
                    var talkData    = new UI.StageAreaTalkRoot.TalkSource(scenarioId, stageArea.data.BGM);
                    var parentScene = this.gameObject.scene;
                
                    UI.StageAreaTalkRoot.OpenTalk(talkData, parentScene,
                        onFinished: () =>
                        {
                            var clearAreaData = new Belretec.Common.Storage.Local.ClearQuestGroupScenarioData(group.data.id, true);
                            Belretec.Common.Storage.Local.ClearQuestGroupScenarioStorage.Instance.Save(clearAreaData);

                            group.isNeedClearScenario = false;
                            callback.SafeCall();
                        },
                        onRetired: () =>
                        {
                            SceneTransitionManager.Instance.CompleteAndCloseLoading();
                        });
                }));
            });

            return anim;
        }

        public AnimationBlockLibrary.AnimationBlock LoadAreaMap()
        {
            var parallelAnim = new AnimationBlockLibrary.ParallelAnimationCollection();

            // キャンバスグループを非表示化してから
            this.mainCanvasGroup  = this.HideByCanvasGroup(this.gameObject);
            parallelAnim.Add( this.BuildStageAreaMap() );

            return parallelAnim;
        }

        public AnimationBlockLibrary.AnimationBlock LoadStageSymbols()
        {
            // The icons stay invisible while they are built, until ShowStageSymbols.
            this.stageIconsCanvasGroup = this.HideByCanvasGroup(this.stageIconsTransform.gameObject);

            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            // Sequential so every symbol is in stageSymbolDic before UpdateState looks symbols up
            // by group id.
            seq.Add( this.BuildAllStageSymobls() );
            seq.Add( this.UpdateState() );
            return seq;
        }

        public AnimationBlockLibrary.AnimationBlock ShowAreaMap()
        {
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            seq.Add( () =>
            {
                // Relies on mainCanvasGroup from LoadAreaMap.
                this.ShowCanvasGroup(this.mainCanvasGroup);
            });
            return seq;
        }

        public AnimationBlockLibrary.AnimationBlock ShowStageSymbols()
        {
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            seq.Add( () =>
            {
                this.ShowCanvasGroup(this.stageIconsCanvasGroup);
                // From here on, symbol taps change the selection, and SetFrontIsStageSelect(true)
                // lets the bodies show.
                this.isLoaded = true;
                this.SetFrontIsStageSelect(true);
            });
            seq.Add( () =>
            {
                // Bodies are built in a later step, after the icons are visible.
                this.LazyLoadCaptainBody();
            });
            return seq;
        }

        /// <summary>
        /// 画面の出現演出
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock Appear()
        {
            var parallelAnim = new AnimationBlockLibrary.ParallelAnimationCollection();
            // One trigger-driven animation wrapped in a parallel collection.
            parallelAnim.Add( this.animator.PlayAnimationWithTrigger(AppearAnimName) );
            return parallelAnim;
        }

        /// <summary>
        /// ユニット紹介演出
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock ShowEffectOnStart()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                var symbols = new AnimationBlockLibrary.ParallelAnimationCollection();
                // Every symbol's start effect runs in parallel, and the outer callback fires when
                // all finish; any symbol's callback makes its group and stage the selection.
                foreach(var elem in stageSymbolDic)
                {
                    var symbol = elem.Value;
                    symbols.Add( symbol.ShowEffectOnStart((stageGroup, stage) =>
                    {
                        this.ChangeSelection(stageGroup, stage);
                        this.SelectStageSymbol(stageGroup, symbol);
                    }));
                }
                symbols.Execute( callback );
            });
        }

        public AnimationBlockLibrary.AnimationBlock DisableBattleReadyButton()
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                // With no newly opened stage, the button keeps its current state.
                if ( StageDataRepository.Instance.HasNewOpenStage )
                {
                    this.battleReadyButton.SetDisabledState(); // hack 遷移先の挙動が制御できていないので
                }
            });
        }

        public AnimationBlockLibrary.AnimationBlock EnableBattleReadyButton()
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                this.battleReadyButton.SetEnabledState();
            });
        }

        private CanvasGroup HideByCanvasGroup(GameObject hideRoot)
        {
            // An existing CanvasGroup is reused and only its alpha is zeroed; other CanvasGroup
            // settings are left untouched.
            var canvasGroup = hideRoot.GetOrAddComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
            return canvasGroup;
        }
        
        private void ShowCanvasGroup(CanvasGroup canvasGroup)
        {
            canvasGroup.alpha = 1f;
        }
        
        // 破棄
        protected void OnDestroy()
        {
            // A render object was only assigned when this field is non-null.
            if (this.backgroundRender != null)
                Destroy(this.backgroundRender.gameObject);

            this.RemoveHandler();
        }
        
        
        // private funcs ----------------------
        
        private void AddHandler()
        {
            this.stateOwner.UpdateStateEvent += DoUpdateState;
        }

        private void RemoveHandler()
        {
            // The null check covers destruction before Init ever ran.
            if(this.stateOwner != null)
            {
                this.stateOwner.UpdateStateEvent -= DoUpdateState;
            }
        }
        
        
        /// <summary>
        /// エリアの読み込み開始
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock BuildStageAreaMap()
        {
            var parallelAnim = new AnimationBlockLibrary.ParallelAnimationCollection();

            parallelAnim.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                this.areaName.text   = this.stageArea.data.name;
                // With no turn time set this gives "99秒".
                this.turnTime.text   = StageSelectUIRoot.turnTimeFormat.Fmt(this.stageArea.turnTime.GetOrElse(99));
            }));

            // The map image load and BGM start run in parallel with the text setup.
            parallelAnim.Add(this.LoadMapImage());
            parallelAnim.Add(this.PlayStageSelectBGM());

            return parallelAnim;
        }
        
        /// <summary>
        /// ステージアイコンの作成
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock BuildAllStageSymobls()
        {
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();

            // Groups are visited by ascending id; a group whose stageOpt is empty gets no symbol.
            foreach(var group in this.stageArea.groupList.OrderBy(g => g.data.id))
            {
                // The local function captures this iteration's group, so each symbol block is tied
                // to its own group.
                void HandleStage(Stage stage)
                {
                    anim.Add( this.CreateStageSymbol(this.stageIconsTransform, group, stage) );
                }

                group.stageOpt.Foreach(HandleStage);
            }

            return anim;
        }

        public void LazyLoadCaptainBody()
        {
            // hack いずれ起動できるように再設計したい
            QualitySettings.asyncUploadTimeSlice = 100;
            // With a stage selected, its group's symbol builds its body first; otherwise the
            // lowest-id group goes first, and First throws if the area has no groups.
            long defaultGroupId = this.currentStage != null ? this.currentStageGroup.data.id : this.stageArea.groupList.OrderBy(g => g.data.id).First().data.id;
            this.stageSymbolDic.GetValueOpt(defaultGroupId).Foreach(symbol =>
            {
                symbol.CreateBody();
            });
            // Every remaining symbol then builds its body in dictionary order.
            foreach(var elem in this.stageSymbolDic.Where(elem => elem.Key != defaultGroupId))
            {
                var symbol = elem.Value;
                symbol.CreateBody();
            }
        }

        // エリアの地図を読み込み
        private AnimationBlockLibrary.AnimationBlock LoadMapImage()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // The callback runs whether or not a sprite arrived, so the block always
                // completes.
                StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<Sprite>(this.stageArea.data.MapImageFullPath, spriteOpt =>
                {
                    // CreateRenderTexture only assigns the sprite to stageMapImage.
                    spriteOpt.Foreach(this.CreateRenderTexture);
                    // The sprite is kept only when the option has one; the callback still runs,
                    // so the load block always completes.
                    spriteOpt.Foreach(sprite => this.stageSprite = sprite);
                    callback();
                }));
            });
        }
        
        public AnimationBlockLibrary.AnimationBlock PlayStageSelectBGM()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // The BGM is started synchronously, so the block completes in the same call.
                StageUIRoot.StartBGM( stageArea.data.BGM );
                callback.SafeCall();
            });
        }

        private void CreateRenderTexture(Sprite sprite)
        {
            this.stageMapImage.sprite = sprite;
        }

        private IEnumerator UpdateSelectedStageCR(StageGroup group, StageSymbol symbol)
        {
            // Polls once per frame until the symbol's card sprite has loaded.
            while(symbol.CardSprite == null)
            {
                yield return null;
            }

            var isBoss = group.data.isBoss;
            this.stageFaceicon.SetIcon(symbol.CardSprite);
            this.stageFaceicon.SetFrame(isBoss ? StageFaceIconType.BossFrame : StageFaceIconType.NormalFrame);
        }
        
        /// <summary>
        /// すべてのステージの状態を更新
        /// </summary>
        private void DoUpdateState()
        {
            // Ignores update events unless the repository reports its data updated.
            if ( StageDataRepository.Instance.IsUpdated )
            {
                this.UpdateState().Execute();
            }
        }

        /// <summary>
        /// ステージの状態を更新
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock UpdateState()
        {
            // Before Init sets an area, this returns an empty block.
            if (this.stageArea == null)
            {
                return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
            }

            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                var updateAnim = new AnimationBlockLibrary.ParallelAnimationCollection();
                foreach (var group in this.stageArea.groupList)
                {
                    // Groups whose symbol failed to load are skipped.
                    this.stageSymbolDic.GetValueOpt(group.data.id).Foreach(symbol =>
                    {
                        updateAnim.Add( symbol.UpdateState() );
                    });
                }
                updateAnim.Execute( callback );
            });
        }

        /// <summary>
        /// ステージアイコンを作成する
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock CreateStageSymbol(Transform parentTransform, StageGroup group, Stage stage)
        {
            // prefabのパス
            // NOTE: 例) "Quest/Stage/1/d1/d1s1"
            var prefabPath = StageSelectUIRoot.stagePrefabDir.Fmt(group.data.file);

            // アニメーション
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();

            // instance化
            anim.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // An empty or failed load calls the callback with no symbol made, so the
                // surrounding collection still finishes.
                StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<StageInstantiator>(prefabPath, prefabOpt =>
                {
                    if( !prefabOpt.IsNullOrEmpty() )
                    {
                        var prefab   = prefabOpt.Get();
                        var instance = GameObject.Instantiate(prefab);

                        // stageSymbol 取得
                        StageSymbol symbol = instance.CreateStageSymbol(parentTransform);
                        this.stageSymbolDic.Add(group.data.id, symbol);

                        // stageSymbol セットアップ
                        var stageSymbolAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
                        // The tap callback checks isLoaded when it fires, not when it is
                        // registered.
                        stageSymbolAnim.Add(symbol.Init(stateOwner, group, stage, captainNode, st =>
                        {
                            if (isLoaded)
                            {
                                this.ChangeSelection(group, stage);
                                this.SelectStageSymbol(group, symbol);
                            }
                        }));

                        // 初期選択状態を作る
                        if (this.IsDefaultSelection(stage))
                        {
                            stageSymbolAnim.Add(new AnimationBlockLibrary.SingleAnimation(() =>
                            {
                                this.ChangeSelection(group, stage);
                                symbol.SetSelected(true);
                            }));

                            // The face icon updates once the card sprite is available, separately
                            // from the animation sequence.
                            StartCoroutine(this.UpdateSelectedStageCR(group, symbol));
                            
                        }

                        stageSymbolAnim.Execute(callback);
                    }
                    else
                    {
                        callback();
                    }
                }));
            }));

            return anim;
        }

        private bool IsDefaultSelection(Stage stage)
        {
            // A preset selection is kept; otherwise a default is computed once.
            if (this.currentStage == null)
            {
                this.SetDefaultStage();
            }

            // Still null when no group is selectable, so no symbol starts selected.
            if (currentStage == null)
            {
                return false;
            }
            return this.currentStage.data.id == stage.data.id;
        }

        private void SetDefaultStage()
        {
            var stages = new List<Stage>();
            foreach(var group in this.stageArea.groupList.OrderBy(g => g.data.id))
            {
                Stage stage;
                if(this.CanSelectStageGroup(group, out stage))
                {
                    stages.Add(stage);
                }
            }

            if(stages.IsNullOrEmpty())
            {
                return;
            }

            // Picks the first uncleared selectable stage in group-id order, else the last one;
            // selectable stages A (cleared), B, C give B, and all cleared gives C.
            this.currentStage = stages.Where(stage => !stage.isClear).FirstOpt().GetOrElse(stages.Last());
        }

        private bool CanSelectStageGroup(StageGroup stageGroup, out Stage outStage)
        {
            outStage = null;

            // Closed groups and groups without a stage cannot be the default.
            if (!stageGroup.isOpened)
            {
                return false;
            }

            var stageOpt = stageGroup.stageOpt;
            if (stageOpt.IsEmpty)
            {
                return false;
            }

            var stage = stageOpt.Get();

            // True only when a stored record exists whose isNotified is false; no record gives
            // false.
            var isNotified = Common.Storage.Local.NewOpenQuestGroupStorage.Instance.GetDataById(stageGroup.data.id).Map(data => !data.isNotified).GetOrElse(false);
            // A new stage whose opening has not been notified is left out of the default choice.
            if(stage.isNew && isNotified)
            {
                return false;
            }

            outStage = stage;
            return true;
        }

        /// <summary>
        /// 画面の武将を切り替える
        /// </summary>
        private void ChangeSelection(StageGroup group, Stage stage)
        {
            // Logs on every selection change.
            Debug.LogWarning($"####ChangeSelection: stageId = {stage.data.id}");
            this.currentStageGroup = group;
            this.currentStage      = stage;

            this.stageName.text = group.data.name;
            // Both name fields fall back to an empty string when there is no thumbnail card or
            // hero data.
            this.mainName.text  = stage.thumbnailCard
                .FlatMap(c => c.HeroData.Map(h => h.mainName))
                .GetOrElse(string.Empty);
            this.subName.text  =  stage.thumbnailCard
                .FlatMap(c => c.HeroData.Map(h => h.subName))
                .GetOrElse(string.Empty);

            currentStage.CostDataOpt.Foreach(cost => 
            {
                // The stored int is cast to the treasure enum; only Ration has a case.
                var treasureType = (Common.Enum.TreasureEnum)cost.treasureType;
                switch(treasureType)
                {
                    case Common.Enum.TreasureEnum.Ration :
                    this.costRationQuantity.text = "{0:#,0}".Fmt(cost.quantity);
                    break;
                }
            });
            
            // 獲得済みステージならクリアマークを表示
            this.clearImage.gameObject.SetActive(stage.isClear);
            // The first-reward display follows the stage's clear flag as well.
            this.firstReward.ChangeFirstReward(stage.data.id, stage.isClear);
        }

        public void SetSchoolBadge(Stage stage)
        {
            // Loads the school badge from the thumbnail card's school data, or clears the sprite
            // when there is none; a null badge image is skipped in both branches.
            stage.thumbnailCard
                .FlatMap(card => card.SchoolData)
                .Match
                (
                    schoolData =>
                    {
                        if(this.schoolBadgeImage != null)
                        {
                            this.schoolBadgeImage.LoadOrBlankFromResources(schoolData.ImagePath);
                        }
                    },
                    () =>
                    {
                        if(this.schoolBadgeImage != null)
                        {
                            this.schoolBadgeImage.sprite = null;
                        }
                    }
                );
        }

        /// <summary>
        /// 選択中のステージシンボルを更新
        /// </summary>
        private void SelectStageSymbol(StageGroup group, StageSymbol selectedStage)
        {
            // Exactly the symbols whose StageId equals the selected one end up selected.
            foreach(var elem in this.stageSymbolDic)
            {
                var symbol = elem.Value;
                symbol.SetSelected(selectedStage.StageId == symbol.StageId);
            }

            // Starts a new wait for the selected symbol's card sprite before the face icon
            // changes.
            StartCoroutine(this.UpdateSelectedStageCR(group, selectedStage));
        }

        /// <summary>
        /// キャプテン描画するか
        /// </summary>
        public void SetFrontIsStageSelect(bool isFront)
        {
            // Each setter re-applies body visibility to all symbols at once.
            this.frontIsStageSelect = isFront;
            this.UpdateShowUnitBody();
        }

        /// <summary>
        /// ポップアップ表示中か
        /// </summary>
        public void SetPopupIsShowing(bool show)
        {
            this.isPopupShowing = show;
            this.UpdateShowUnitBody();
        }

        private void UpdateShowUnitBody()
        {
            foreach(var elem in this.stageSymbolDic)
            {
                var symbol = elem.Value;
                // Example: front true and popup false shows bodies; any other combination hides
                // them.
                symbol.ShowUnitBody(!this.isPopupShowing && this.frontIsStageSelect);
            }
        }
        
        // UIイベント -----------

        /// <summary>
        /// クエストスタートの開始要求
        /// </summary>
        public void OnClickStart()
        {
            // A tap while the parent UI switcher is opening a screen is ignored.
            if ( SingletonMonoBehaviour<Belretec.Home.PlaneParentUIRoot>.
                GetInstance(gameObject.scene).
                Switcher.
                IsUIOpening )
            {
                return;
            }
            
            var selectData = new BattleEntrance.DeckSelectQuestArgument();

            // Stage, scenario and card ids all come from the current selection.
            selectData.stageId    = currentStage.data.id;
            selectData.scenarioId = currentStage.data.scenarioId;
            selectData.cardId     = currentStage.data.thumbnailCardId;

            SingletonMonoBehaviour<Belretec.Home.PlaneParentUIRoot>.GetInstance(gameObject.scene).OpenUI
                (Belretec.Home.PlaneUIName.DeckSelectForQuest, selectData);

            // Bodies are hidden because the deck selection UI is now in front.
            this.SetFrontIsStageSelect(false);
        }

        /// <summary>
        /// 戻るボタンが押された。
        /// </summary>
        public void OnClickBackButton()
        {
            // Closing is handed to the state owner, which receives this instance.
            stateOwner.OnStageSelectClosed(this);
        }

        /// <summary>
        /// UI終了通知。OnSystemBackなどから呼ばれる。
        /// </summary>
        public void CloseUI()
        {
            // Closes through the base canvas behaviour.
            this.CloseCanvas();
        }

        public override bool OnSystemBack()
        {
            // Forwards the system back action to the parent UI switcher when one exists in this
            // scene, and always returns false.
            if(SingletonMonoBehaviour<Belretec.Home.PlaneParentUIRoot>.GetInstance(gameObject.scene) != null)
            {
                SingletonMonoBehaviour<Belretec.Home.PlaneParentUIRoot>
                    .GetInstance(gameObject.scene)
                    .Switcher.ClickBackButton();
            }
            return false;
        }
    }
}
