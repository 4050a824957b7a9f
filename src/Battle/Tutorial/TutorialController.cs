/*
 * Runs a scripted tutorial battle on top of the single-player controller. Once loading is
 * requested, it loads a factory asset, opens the talk UI, builds a command runner from the
 * tutorial script and installs a tutorial captain ordering, and only then lets the loading screen
 * close. Every self-operation wait reads the runner's current command type to decide whether to
 * show the timer, chain the next scripted step or wait for the decide button. Scripted animation
 * blocks install one-shot callbacks that, while pending, limit which units the player may touch,
 * move or prime through the unit event handler hooks.
 */
namespace Belretec.Battle.Tutorial
{
    using UnityEngine;
    using System.Collections;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Belretec.Common;
    using Belretec.Common.Enum;
    using AnimationBlockLibrary;
    using AssetFileLoaders;
    using Elrezo;
    using Controller = Belretec.Battle.Tutorial.TutorialController;

    // チュートリアルのみ、UserOrder=0で定義
    public class TutorialController : SingleplayerController, Unit.ITutorialUnitEventHandler
    {
        /// <summary>
        /// Loaded asynchronously in InitAsync; the result is stored in tutorialFactory.
        /// </summary>
        const string TutorialFactoryPrefabPath = "Battle/Tutorial/TutorialFactory";

        [SerializeField]
        public TutorialScript tutorialScript;

        [SerializeField]
        public TutorialEffectMaster effectMaster;

        public TutorialCommandRunner tutorialCommandRunner;
        public TutorialFactory tutorialFactory;

        [HideInInspector]
        public BattleTutorialTalkRoot talkRoot;

        /// <summary>
        /// Instantiates the controller prefab from Resources and returns its TutorialController
        /// component, which is null if the prefab lacks one.
        /// </summary>
        public static TutorialController Create()
        {
            var prefab = Resources.Load<GameObject>("Prefabs/Battle/Controller/TutorialController");

            var go = Instantiate(prefab);
            var controller = go.GetComponent<TutorialController>();
            return controller;
        }

        /// <summary>
        /// Stays false until the last step of InitAsync, so CanCloseLoading holds the loading
        /// screen through all asynchronous setup.
        /// </summary>
        bool isCompleteLoading = false;
        public override bool CanCloseLoading
        {
            get { return this.isCompleteLoading; }
        }

        public override void RequestCloseLoading()
        {
            base.RequestCloseLoading();

            this.StartCoroutine(this.InitAsync());
        }

        /// <summary>
        /// The order matters: the command runner is built only after both loads finish, and
        /// isCompleteLoading is set last.
        /// </summary>
        IEnumerator InitAsync()
        {
            // The tutorial main loop replaces the existing one before any other setup runs.
            this.Singletons.mainLoop = this.Singletons.gameObject.GetOrAddComponent<TutorialMainLoop>();

            // The factory download runs alongside the talk UI initialisation and is awaited later
            // through the saved Coroutine.
            var factoryLoading = this.StartCoroutine(
                AssetDownloadManager.Instance.LoadAsync<TutorialFactory>(Controller.TutorialFactoryPrefabPath, 
                    option =>
                    {
                        // On an empty result the error is logged and tutorialFactory stays unset,
                        // but the coroutine still goes on to finish loading.
                        if (option.IsEmpty)
                        {
                            Debug.LogError("cannot load TutorialFacotry");
                            return;
                        }
                        this.tutorialFactory = option.Value;
                    }));

            var cardTalkUI = BattleTutorialTalkUI.OpenCanvas(this.gameObject.scene);
            this.talkRoot = cardTalkUI.GetComponent<BattleTutorialTalkRoot>();
            yield return this.StartCoroutine(this.talkRoot.InitAsync(Scenario.TutorialBattle));

            // Yielding the stored Coroutine waits only if the factory download is still running.
            yield return factoryLoading;

            this.effectMaster.Init();

            // AwaitSelfOperationCore, StartTimer and CalculateAndEnqueOperation all read this
            // runner's CurrentCommandType, so they depend on this line having run.
            this.tutorialCommandRunner = new TutorialCommandRunner(tutorialScript.GetScript());

            this.HideTimer();
            this.SetResignVisible(false);

            this.effectMaster.DisableAllCaptainGUI(null);

            // The ordering component on the same GameObject is replaced by
            // TutorialCaptainOrdering; UpdateCaptainOrdering later relies on this type when it
            // casts.
            this.Singletons.players.captainOrdering = this.Singletons.players.captainOrdering.gameObject
                .GetOrAddComponent<TutorialCaptainOrdering>();
            this.Singletons.players.captainOrdering.Init(this.Singletons, this.Singletons.players.AllCaptains);

            this.isCompleteLoading = true;
        }

        public override void PauseStart()
        {
            // disable start timer
        }

        /// <summary>
        /// Empty squares take their colour from the tutorial script rather than from the base
        /// controller.
        /// </summary>
        protected override AnimationBlock InitField()
        {
            return this.Field.FillAllEmptySquares(tutorialScript.GetDefaultFieldColor());
        }

        /// <summary>
        /// Passes TurnCount to the tutorial ordering, or logs and does nothing if the ordering was
        /// never replaced.
        /// </summary>
        void UpdateCaptainOrdering()
        {
            var captainOrdering = this.Singletons.players.captainOrdering as TutorialCaptainOrdering;
            if (captainOrdering == null)
            {
                Debug.LogError("missing TutorialCaptainOrdering");
                return;
            }

            captainOrdering.SetCurrentTurn(this.TurnCount);
        }

        /// <summary>
        /// The argument is ignored, so the resign button stays hidden for the whole tutorial.
        /// </summary>
        public override void SetResignVisible(bool visible)
        {
            base.SetResignVisible(false);
        }

        // スクリプトによって処理を分けたい
        protected override void AwaitSelfOperationCore()
        {
            // The shared wait setup always runs first; the branches below only add scripted
            // behaviour on top of it.
            this.BaseAwaitSelfOperationCore();

            var type = this.tutorialCommandRunner.CurrentCommandType;
            switch (type)
            {
                // Shows the timer and runs the StartTimer step with no continuation.
                case TutorialCommand.CommandType.StartTimer:
                    ShowTimer();
                    this.tutorialCommandRunner.RunScript(TutorialCommand.CommandType.StartTimer)
                        .Execute(null);
                    break;
                
                // When the scripted step ends, this method is called again, so consecutive
                // SelfOperation commands chain together, and each pass repeats the base setup.
                case TutorialCommand.CommandType.SelfOperation:
                    ShowTimer();
                    this.tutorialCommandRunner.RunScript(TutorialCommand.CommandType.SelfOperation)
                        .Execute(() => this.AwaitSelfOperationCore());
                    break;
                // The waiting animation started here is stopped in FinishSelfOperation.
                case TutorialCommand.CommandType.OpponentOperation:
                    this.Singletons.battleGUI.decideButton.Enable();
                    this.effectMaster.BeginWaitingDecideAnim();
                    break;
                case TutorialCommand.CommandType.EndScript:
                    break;
                default:
                    Debug.LogWarning("self operaion is not scripted");
                    break;
            }
        }

        /// <summary>
        /// In GameOver it returns without doing anything. Otherwise it sets the waiting state,
        /// turns off the field collider, makes every unit on the field interactable, and shows
        /// touch effects on the player's captains whose colour has not been primed this turn, but
        /// only while enabledSkillTouchEffect is true. It ends by calling StartTimer with
        /// RequestSelfOperation.
        /// </summary>
        protected virtual void BaseAwaitSelfOperationCore()
        {
            if (this.CurrentControlState == ControlState.GameOver)
            {
                return;
            }

            this.CurrentControlState = ControlState.WaitingForSelfOperation;

            this.Singletons.field.SetCollider(false);
            this.Singletons.battleGUI.doNotTouch.ForceHide();

            var squares = this.Field.AllSquares;

            for (var i=0; i<squares.Count; i++)
            {
                var unit = squares[i].unit;
                if (unit != null)
                {
                    unit.Interactable = true;
                    var captainUnit = unit as CaptainUnit;
                    if (captainUnit != null)
                    {
                        if (captainUnit.Owner == this.Singletons.players.SelfPlayer &&
                            !this.primedSkillColorsInCurrentTurn.Contains(captainUnit.Color) &&
                            this.enabledSkillTouchEffect)
                        {
                            captainUnit.ShowSkillTouchEffect();
                        }
                    }
                }
            }

            // The decide button is shown only if battle values allow it, and it is enabled only
            // after the tutorial timer has started.
            if (this.Singletons.battleValues.decideButtonEnabled)
            {
                this.Singletons.battleGUI.decideButton.Show();
                if (timerStarted)
                {
                    this.Singletons.battleGUI.decideButton.Enable();
                }
                else
                {
                    this.Singletons.battleGUI.decideButton.Disable();
                }
            }

            // realtime modeタイマーを有効にする
            this.StartTimer(this.RequestSelfOperation);
        }

        /// <summary>
        /// Stops the decide-waiting animation and hides the timer before the base finishes the
        /// operation.
        /// </summary>
        protected override void FinishSelfOperation()
        {
            this.effectMaster.EndWaitingDecideAnim();
            this.HideTimer();

            base.FinishSelfOperation();
        }

        /// <summary>
        /// Set by ShowSkillTouchEffects and cleared by HideSkillTouchEffects;
        /// BaseAwaitSelfOperationCore reads it to decide whether to show effects again.
        /// </summary>
        bool enabledSkillTouchEffect = true;
        public void ShowSkillTouchEffects()
        {
            var captains = this.Singletons.players.SelfPlayer.camp.GetAllAliveCaptains();

            foreach (var c in captains)
            {
                // Colours primed through the script are skipped, so showing effects again never
                // relights a captain whose skill was already used.
                if (this.primedSkillColorsInCurrentTurn.Contains(c.Unit.Color))
                {
                    // 発動後はチュートリアル外でタッチエフェクトを表示しない
                    continue;
                }

                c.Unit.ShowSkillTouchEffect();
            }

            this.enabledSkillTouchEffect = true;
        }

        /// <summary>
        /// Hides the effect on every living self captain, including primed ones, and stops later
        /// waits from showing it again.
        /// </summary>
        public void HideSkillTouchEffects()
        {
            var captains = this.Singletons.players.SelfPlayer.camp.GetAllAliveCaptains();

            foreach (var c in captains)
            {
                c.Unit.HideSkillTouchEffect();
            }

            this.enabledSkillTouchEffect = false;
        }

        /// <summary>
        /// A latch: once true, every StartTimer call goes straight to the base timer.
        /// </summary>
        bool timerStarted = false;
        /// <summary>
        /// Until the latch is set, the real timer starts only when the current command is
        /// StartTimer. For example, with SelfOperation current, the flag stays false and the
        /// callback is never passed on, so no timeout request fires. EndScript leaves the flag as
        /// it is and starts nothing.
        /// </summary>
        public override void StartTimer(Action callback)
        {
            if (this.timerStarted)
            {
                base.StartTimer(callback);
                return;
            }

            var type = this.tutorialCommandRunner.CurrentCommandType;
            if (type == TutorialCommand.CommandType.StartTimer)
            {
                this.timerStarted = true;
                this.ShowTimer();
                base.StartTimer(callback);
            }
            else if (type != TutorialCommand.CommandType.EndScript)
            {
                this.timerStarted = false;
            }
        }
        
        /// <summary>
        /// Resets the counter to the full TurnTime and fills the circle meter.
        /// </summary>
        void ShowTimer()
        {
            var timer = this.Singletons.battleGUI.battleTimer;
            timer.ShowTimer();
            timer.CounterValue = this.TurnTime;
            timer.CircleMeter.fillAmount = 1;
        }

        void HideTimer()
        {
            var timer = this.Singletons.battleGUI.battleTimer;
            timer.ForceHideTimer();
        }

        /// <summary>
        /// Returns a block that plays the emptying animation from TurnTime over the given duration,
        /// then force-hides the timer and signals completion.
        /// </summary>
        AnimationBlock HideTimer(float during)
        {
            return new AnimationBlockLibrary.SingleAnimation((Action callback) =>
            {
                this.effectMaster.EmptyTimer(this.TurnTime, during).Execute(() => 
                {
                    this.HideTimer();
                    callback();
                });
            });
        }


        /// <summary>
        /// One-shot completion callbacks: a non-null value means a scripted move or prime is still
        /// pending, and each callback clears itself when it fires.
        /// </summary>
        Action onSelfOperationMoved;
        Action onSkillPrimed;

        /// <summary>
        /// True while any scripted wait is pending; AllowMove and AllowPrimeSkill restrict the
        /// player only in this state.
        /// </summary>
        bool SelfOperationControlling
        {
            get
            {
                return this.onSelfOperationMoved != null
                    || this.onSkillPrimed != null
                    || this.waitingCaptainDetail;

            }
        }

        /// <summary>
        /// Parallel lists: traceLocs is the path the player must drag along, and traceUnits holds
        /// the unit on each of those squares, at the same index.
        /// </summary>
        List<Square.SquareLoc> traceLocs = new List<Square.SquareLoc>();
        List<Unit> traceUnits = new List<Unit>();

        /// <summary>
        /// The locations are copied and the units captured when this method is called, not when the
        /// block runs. The block finishes only when OnOperationMoveEnd sees a drag that reaches the
        /// last location, which also clears both lists.
        /// </summary>
        public AnimationBlock AwaitSelfScriptingOperationAnim(List<Square.SquareLoc> traceLocs)
        {
            this.traceLocs = new List<Square.SquareLoc>(traceLocs);
            this.traceUnits = traceLocs.Select(loc => this.Singletons.field.GetNormalSquare(loc).unit).ToList();

            return new AnimationBlockLibrary.SingleAnimation(
                (Action callback) =>
                {
                    this.onSelfOperationMoved = () =>
                    {
                        this.onSelfOperationMoved = null;
                        this.traceLocs.Clear();
                        this.traceUnits.Clear();
                        callback.SafeCall();
                    };
                });
        }

        /// <summary>
        /// Holds None except while a scripted prime is pending; IsInteractable and AllowPrimeSkill
        /// compare unit colours against it.
        /// </summary>
        UnitColor allowedPrimeSkillColor = UnitColor.None;
        HashSet<UnitColor> primedSkillColorsInCurrentTurn = new HashSet<UnitColor>();
        /// <summary>
        /// The colour and touch effect are set only when the block executes; it completes when
        /// OnPrimeSkill calls the stored callback, which records the colour as primed.
        /// </summary>
        public AnimationBlock AwaitSelfScriptingPrimeSkillAnim(UnitColor color)
        {
            return new AnimationBlockLibrary.SingleAnimation(
                (Action callback) =>
                {
                    this.allowedPrimeSkillColor = color;

                    this.Singletons.players.SelfPlayer.camp.GetCaptain(color).Unit.ShowSkillTouchEffect();

                    this.onSkillPrimed = () =>
                    {
                        this.primedSkillColorsInCurrentTurn.Add(this.allowedPrimeSkillColor);
                        this.allowedPrimeSkillColor = UnitColor.None;
                        this.onSkillPrimed = null;
                        callback.SafeCall();
                    };
                });
        }

        // キャプテン発動後は使わない
        public bool IsInteractable(Unit unit)
        {
            // A captain of the allowed colour is always interactable. Otherwise a pending prime or
            // captain-detail wait blocks every unit, and a scripted drag allows only its first
            // unit: with traces A, B, C, only A can be touched.
            if (unit.IsCaptainUnit && unit.Color == this.allowedPrimeSkillColor)
            {
                return true;
            }

            if (this.onSkillPrimed != null)
            {
                return false;
            }
            if (this.waitingCaptainDetail)
            {
                return false;
            }
            if (this.traceUnits.Count <= 0)
            {
                return false;
            }

            return this.traceUnits[0] == unit;
        }

        // スキル発動後は使えない
        public bool AllowMove(Unit unit, Square targetSquare)
        {
            // With no scripted wait, every move is allowed. Otherwise both the moving unit and the
            // unit on the target square must be in traceUnits; a pending prime with no traces
            // refuses every move.
            if (!this.SelfOperationControlling)
            {
                return true;
            }

            if (unit == null || targetSquare == null || this.traceUnits.Count == 0)
            {
                return false;
            }
            if (this.traceUnits.Contains(unit) && this.traceUnits.Contains(targetSquare.unit))
            {
                return true;
            }
            return false;
        }

        // JunctionTeaser内でAnimationTeaserにより遅延せず呼ばれる
        public void OnOperationMoveEnd(Unit unit)
        {
            // With fewer than two locations no drag is scripted, so nothing is corrected or
            // completed.
            if (this.traceLocs.Count <= 1)
            {
                return;
            }

            // 最後まで動かした
            var isFinish = (unit.Square.location == this.traceLocs.Last());
            
            // 途中で終了した場合は、順次入れ替える
            if (!isFinish && this.traceLocs[0] != unit.Square.location)
            {
                // A drag that stopped partway is undone one step at a time toward traceLocs[0].
                // For example, with a path L0 to L3 and a drop on L2, the index is 2: the unit
                // swaps with traceUnits[2] and then traceUnits[1], and a swap request is sent for
                // each step. A location that is not on the path gives -1, so the loop is skipped.
                var index = this.traceLocs.FindIndex(loc => unit.Square.location == loc);

                for (; index > 0; index--)
                {
                    // キャプテンの強制移動だけがチュートリアル中に発生するのでRequestOperationの位置はなんでもいいため、スキップ
                    this.Singletons.controller.RequestSelfOperationSwap(
                        unit.Square.location,
                        this.traceLocs[index-1]);

                    Unit.SwapLogical(unit, this.traceUnits[index]);
                }
            }

            // All trace units stop their swap animation and snap to their logical squares, whether
            // or not the drag finished.
            foreach (var u in this.traceUnits)
            {
                u.StopSwapAnim();
                u.UpdateVisiblePosition();
            }

            if (isFinish)
            {
                DelegateExtensions.SafeCall(this.onSelfOperationMoved);
            }
        }

        /// <summary>
        /// While a scripted wait is pending, only the allowed colour passes. During a drag wait
        /// that colour is None, so every captain is refused.
        /// </summary>
        public bool AllowPrimeSkill(Unit unit)
        {
            if (this.SelfOperationControlling && this.allowedPrimeSkillColor != unit.Color)
            {
                // do not allow
                return false;
            }

            // allow as default
            return true;
        }

        /// <summary>
        /// Set while AwaitOpeningCpatainDetailAnim waits for the tap and the open animation;
        /// IsInteractable treats it as blocking.
        /// </summary>
        bool waitingCaptainDetail = false;
        
        public void OnPrimeSkill(CaptainUnit unit)
        {
            // SafeCall makes this do nothing when no scripted prime is pending.
            DelegateExtensions.SafeCall(this.onSkillPrimed);
        }

        public bool IsAllowedPushEffect()
        {
            // The push effect is allowed from the second turn onward.
            return this.currentTurn.turnCount > 1;
        }

        bool startedAI = false;
        /// <summary>
        /// The base opponent wait plays first, then the script's OpponentOperation step, one after
        /// the other.
        /// </summary>
        protected override AnimationBlock AwaitOpponentOperationAnim()
        {
            var seqCollection = new AnimationBlockLibrary.SequentialAnimationCollection();
            seqCollection.Add(base.AwaitOpponentOperationAnim());
            seqCollection.Add(this.tutorialCommandRunner.RunScript(TutorialCommand.CommandType.OpponentOperation));
            return seqCollection;
        }

        /// <summary>
        /// When the block runs, it submits the operation with the current turn's previousHash and
        /// queues either the operation or a skip on the poller.
        /// </summary>
        public AnimationBlock SendOpponentOperation(PlayerOperation operation)
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                this.RequestOpponentOperation(operation, this.currentTurn.previousHash);
                if (!operation.IsSkip)
                {
                    this.poller.EnqueueOperation(operation, this.currentTurn.previousHash);
                }
                else
                {
                    this.poller.EnqueSkip(this.currentTurn.previousHash);
                }
            });
        }

        // override JunctionTeaser
        public override void CalculateAndEnqueOperation()
        {
            // The AI stays idle until the script reaches StartCaluculationAI or EndScript.
            // startedAI latches, so later calls keep computing after the command type moves on,
            // and each call first runs the script's AI step.
            if (this.tutorialCommandRunner.CurrentCommandType == TutorialCommand.CommandType.EndScript ||
                this.tutorialCommandRunner.CurrentCommandType == TutorialCommand.CommandType.StartCaluculationAI ||
                this.startedAI)
            {
                this.startedAI = true;
                this.tutorialCommandRunner.RunScript(TutorialCommand.CommandType.StartCaluculationAI)
                    .Execute(null);
                base.CalculateAndEnqueOperation();
            }
        }

        public AnimationBlock AwaitOpeningCpatainDetailAnim(UnitColor color, AnimationBlock onOpenAnim)
        {
            // Enters the captain-detail wait and listens for the first pointer-down on that
            // captain's unit; the listener removes itself, so it fires only once.
            return new AnimationBlockLibrary.SingleAnimation((Action callback) =>
            {
                this.CurrentControlState = ControlState.WaitingForCaptainDetail;
                this.waitingCaptainDetail = true;
                var self = this.Singletons.players.SelfPlayer;
                var captainGUI = self.gui.GetCaptainGUI(color);


                var eventTrigger = captainGUI.Captain.Unit.eventTrigger;
                UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData> onDetailShowEvent = null;
                onDetailShowEvent = (UnityEngine.EventSystems.PointerEventData eventData) =>
                {
                    eventTrigger.PointerDown.RemoveListener(onDetailShowEvent);

                    // The detail panel is detached and disabled while onOpenAnim plays, so the
                    // normal popup cannot open. Afterwards it is restored and hidden, the wait
                    // flag is cleared, and the block completes.
                    var detail = captainGUI.Captain.Owner.gui.captainDetail;
                    captainGUI.Captain.Owner.gui.captainDetail = null;
                    detail.enabled = false;
                    onOpenAnim.Execute(() => 
                    {
                        detail.enabled = true;
                        captainGUI.Captain.Owner.gui.captainDetail = detail;
                        detail.HideDetail();
                        this.waitingCaptainDetail = false;
                        callback.SafeCall();
                    });                    
                };
                eventTrigger.PointerDown.AddListener(onDetailShowEvent);
            });
        }

        public AnimationBlock ForceCharge(UnitColor color)
        {
            return new AnimationBlockLibrary.SingleAnimation((Action callback) =>
            {
                var captain = this.Singletons.players.SelfPlayer.camp.GetCaptain(color);
                // A captain shown as dead gets a warning, and the block completes without
                // charging; otherwise it completes when the charge animation ends.
                if (captain.IsDeadVisible)
                {
                    Debug.LogWarning("dead {0} captain is not charge".Fmt(color));
                    callback.SafeCall();
                    return;
                }

                captain.ChargeSkill(536870911).Execute(callback);
            });
        }
    }
}
