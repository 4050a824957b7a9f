/*
 * Runs a battle in which two AI brains choose the operations for both sides, and appends the
 * animation for every stage of the battle to one sequential collection. At game over, that
 * collection goes to a callback. Begin creates the collection, adds the setup animation and starts
 * the first turn. Each BeginTurn waits for both brains, builds that turn's animation, and then
 * hands control to PerformTurn. PerformTurn appends the resolved turn between two turn-timer
 * switches. CopyFields carries the collection and the callback over to another controller of this
 * type.
 */
using UnityEngine;
using System;
using AnimationBlockLibrary;
using Belretec.Common.Enum;

namespace Belretec.Battle.BalanceTest
{
    public class AiVAiController : Controller
    {
        /// <summary>
        /// InitCore binds selfBrain to the self player and opponentBrain to the opponent player, so
        /// both must be assigned before initialization.
        /// </summary>
        public AI.AIBrainRunner selfBrain;
        public AI.AIBrainRunner opponentBrain;

        /// <summary>
        /// Begin recreates this collection. Each turn, the timer switches and the game-over step
        /// are appended to it in the order they happen.
        /// </summary>
        SequentialAnimationCollection collectedAnim;
        Action<BattleStatistic, AnimationBlock> gameOverCallback;

        public AiVAiController() : base()
        {

        }

        protected override void InitCore(Singletons singletons)
        {
            base.InitCore(singletons);
            this.selfBrain.Init(this.Singletons.players.SelfPlayer);
            this.opponentBrain.Init(this.Singletons.players.OpponentPlayer);
            this.Singletons.battleGUI.passiveSkill.Init(this.Singletons);
        }

        protected override void CopyFields(Controller source)
        {
            base.CopyFields(source);
            AiVAiController casted = source as AiVAiController;
            if(casted != null)
            {
                this.collectedAnim = casted.collectedAnim;
                this.gameOverCallback = casted.gameOverCallback;
            }
        }

        /// <summary>
        /// The callback is stored before Begin runs, so PerformGameOver can later hand it the
        /// collected animation.
        /// </summary>
        public void Begin(Action<BattleStatistic, AnimationBlock> gameOverCallback)
        {
            this.gameOverCallback = gameOverCallback;
            this.Begin();
        }

        public override void Begin()
        {
            // A new collection is created here, so nothing collected in an earlier run is kept.
            this.collectedAnim = new SequentialAnimationCollection();

            this.collectedAnim.Add(this.WaitForNextFrame());
            this.collectedAnim.Add(()=>
            {
                this.Singletons.battleGUI.timeMeasure.SetTotalTimeOn(true);
            });
            AnimationBlock firstBeforeTriggerAnim;
            AnimationBlock lastBeforeTriggerAnim;
            BeforeBattleTriggeredPassiveSkill.BeforeBattleTriggeredPassiveSkillResponse beforeBattleResponse;
            this.BeginCore(out firstBeforeTriggerAnim, out lastBeforeTriggerAnim, out beforeBattleResponse);
            this.collectedAnim.Add(this.BeginAnim(AnimationBlock.EmptyAnimation, firstBeforeTriggerAnim, lastBeforeTriggerAnim, beforeBattleResponse));
            this.BeginFirstTurn();
        }

        protected override void BeginTurn()
        {
            this.BeginTurnCore();

            // The outer steps run in order. First, the turn-start animation is queued into
            // turnAnim. Next, the controller waits for both decisions. Last, both operations are
            // animated.
            var outerCollection = new SequentialAnimationCollection();
            var turnAnim = new SequentialAnimationCollection();

            outerCollection.Add(()=>
            {
                turnAnim.Add(this.BeginTurnAnim());
            });

            var parallelCollection = new ParallelAnimationCollection();
            outerCollection.Add(parallelCollection);

            // Each brain answers through a callback. The parallel step finishes only after both
            // answers arrive, so both operations are already in currentTurn when the last outer
            // step reads them.
            parallelCollection.Add((callback)=>
            {
                this.selfBrain.DecideOperation((operation)=>
                {
                    this.currentTurn.selfOperation = operation;
                    if(!this.VerifyValidOperation(this.Singletons.players.SelfPlayer, operation))
                    {
                        // An invalid operation is logged and pauses the editor, but it stays
                        // stored and is still performed.
                        Debug.LogError("Invalid operation!");
                        Debug.Break();
                    }
                    callback();
                });
            });

            parallelCollection.Add((callback)=>
            {
                this.opponentBrain.DecideOperation((operation)=>
                {
                    this.currentTurn.opponentOperation = operation;
                    if(!this.VerifyValidOperation(this.Singletons.players.OpponentPlayer, operation))
                    {
                        Debug.LogError("Invalid operation!");
                        Debug.Break();
                    }

                    callback();
                });
            });

            outerCollection.Add(()=>
            {
                var animationCollection = new ParallelAnimationCollection();
                turnAnim.Add(animationCollection);

                // The self and opponent operations are animated side by side rather than one after
                // the other.
                animationCollection.Add(this.PerformOperation(this.Singletons.players.SelfPlayer, this.currentTurn.selfOperation));
                animationCollection.Add(this.PerformOperation(this.Singletons.players.OpponentPlayer, this.currentTurn.opponentOperation));
            });

            // turnAnim joins collectedAnim only after every outer step has finished. PerformTurn
            // then appends the turn's resolution after it.
            outerCollection.Execute(()=>
            {
                this.collectedAnim.Add(turnAnim);

                this.PerformTurn();
            });
        }

        /// <summary>
        /// Builds a sequential animation from the operation's entries in order. Each swap in a move
        /// entry adds one Unit.Swap on the field. Each skill entry adds the PrimeSkill animation of
        /// that player's captain for the given colour. Any other entry type adds nothing.
        /// </summary>
        AnimationBlock PerformOperation(Player player, PlayerOperation operation)
        {
            var coll = new SequentialAnimationCollection();

            foreach(var op in operation.operations)
            {
                if(op is PlayerOperation.OperationMove)
                {
                    var moveOp = op as PlayerOperation.OperationMove;

                    foreach(var swap in moveOp.swaps)
                    {
                        coll.Add(Unit.Swap(
                            this.Field,
                            swap.selected,
                            swap.target,
                            0.01f,
                            false));
                    }
                }
                else if(op is PlayerOperation.OperationSkill)
                {
                    var skillOp = op as PlayerOperation.OperationSkill;

                    var color = skillOp.color;

                    coll.Add(player.camp.GetCaptain(color).PrimeSkill());
                }
            }

            return coll;
        }

        protected override void PerformTurn()
        {
            this.collectedAnim.Add(new Action(()=>
            {
                this.Singletons.battleGUI.timeMeasure.SetTurnTimeOn(true);
            }));
            this.collectedAnim.Add(this.PerformTurnCore());
            this.collectedAnim.Add(new Action(()=>
            {
                this.Singletons.battleGUI.timeMeasure.SetTurnTimeOn(false);
            }));

            PerformTurnCallback();
        }

        protected override void PerformGameOver(BattleResultType resultType)
        {
            // The analyzer is optional; without one, the result is not recorded here.
            if(this.Singletons.battleAnalyzer != null)
            {
                this.Singletons.battleAnalyzer.FinishBattle(resultType);
            }

            this.collectedAnim.Add(new Action(()=>
            {
                this.Singletons.battleGUI.timeMeasure.SetTotalTimeOn(false);
            }));
            
            // The statistic argument is always null here; the caller receives the whole battle's
            // collected animation.
            this.gameOverCallback.SafeCall(null, this.collectedAnim);
        }

        /// <summary>
        /// Two brains play without a player, so there is nothing to pause.
        /// </summary>
        public override void PauseStart()
        {
        }

        public override void PauseEnd()
        {
        }
    }
}
