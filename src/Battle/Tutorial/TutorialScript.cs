/*
 * Runs a scripted tutorial battle. It builds a fixed sequence of TutorialCommand values, and each
 * one pairs a CommandType with a delegate that returns an AnimationBlock. GetScript is an
 * iterator, so each helper runs only when the consumer advances the iterator to it. Helpers that
 * build their animation outside the delegate do so at that moment, and the rest build it when the
 * delegate is invoked. Talk pages, highlights, touch waits and scripted operations are chained
 * into SequentialAnimationCollections through effectMaster, controller and TalkRoot. The touch
 * waits share the overlay raycaster and event trigger. Side tables give per-location and
 * per-column soldier colours, cached from tutorialSoldierColors, and a fixed per-turn order of
 * colours with a self/opponent flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI;
using Belretec.Common.Utils;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Battle.Tutorial {
    // チュートリアルのスクリプト
    public class TutorialScript : MonoBehaviour {
        /// <summary>
        /// Source of Singletons, the talk root, the scripted-operation waits, the
        /// opponent-operation sender and the forced skill charge that the commands below rely on.
        /// </summary>
        [SerializeField]
        public TutorialController controller;
        /// <summary>
        /// Builds the begin/end emphasis animations and shows or hides the touch effect that
        /// prompts the player to tap.
        /// </summary>
        [SerializeField]
        public TutorialEffectMaster effectMaster;
        /// <summary>
        /// Holds the colour tables that the three Get*Colors methods cache on first use.
        /// </summary>
        [SerializeField]
        TutorialSoldierColors tutorialSoldierColors;
        /// <summary>
        /// Enabled only while a touch wait is pending, so the overlay receives clicks only then;
        /// each wait's click handler turns it off again.
        /// </summary>
        [SerializeField]
        GraphicRaycaster overlayRaycaster;
        /// <summary>
        /// Its PointerClick event gets one listener per pending touch wait, and that listener
        /// removes itself when it fires.
        /// </summary>
        [SerializeField]
        SingleTouchEventTrigger overlayEventTrigger;
        /// <summary>
        /// Null until GetDefaultFieldColor first runs; after that it keeps whatever reference
        /// ColorsPerLoc returned.
        /// </summary>
        Dictionary<Square.SquareLoc, UnitColor> defaultFieldColors;
        /// <summary>
        /// Cached on the first GetSelfRespawnSoldierColors call; each inner list belongs to one
        /// column.
        /// </summary>
        List<List<UnitColor>> selfRespawnSoldierColors;
        /// <summary>
        /// Cached on the first GetOpponentRespawnSoldierColors call, in the same per-column shape
        /// as the self table.
        /// </summary>
        List<List<UnitColor>> opponentRespawnSoldierColors;

        /// <summary>
        /// Source and destination coordinates of one opponent move; OpponentMove turns each one
        /// into a single Unit.SwapMove.
        /// </summary>
        private struct MoveOperation{
            public int srcX, srcY, destX, destY;
            public MoveOperation(int srcX, int srcY, int destX, int destY){
                this.srcX = srcX; this.srcY = srcY;
                this.destX = destX; this.destY = destY;
            }
        }

        /// <summary>
        /// Null when no controller is assigned. The command delegates below dereference it
        /// directly, so they need the controller to be set before they run.
        /// </summary>
        public Singletons Singletons {
            get {
                return controller != null ? controller.Singletons : null;
            }
        }
        
        /// <summary>
        /// The 'as' cast gives null when the main loop is not a TutorialMainLoop, as well as when
        /// Singletons itself is null.
        /// </summary>
        public TutorialMainLoop MainLoop {
            get {
                return Singletons != null ? Singletons.mainLoop as TutorialMainLoop : null;
            }
        }

        /// <summary>
        /// Null without a controller; TalkAnim calls Next on it with no check, so every talk page
        /// needs this to be non-null.
        /// </summary>
        public BattleTutorialTalkRoot TalkRoot {
            get {
                return controller != null ? controller.talkRoot : null;
            }
        }

        /// <summary>
        /// Lazy cache: the first call reads ColorsPerLoc and later calls return the stored
        /// reference. If ColorsPerLoc gives null, the table is read again on the next call.
        /// </summary>
        public Dictionary<Square.SquareLoc, UnitColor> GetDefaultFieldColor() {
            if(defaultFieldColors != null)
                return defaultFieldColors;
            defaultFieldColors = tutorialSoldierColors.ColorsPerLoc;
            return defaultFieldColors;
        }

        /// <summary>
        /// Same lazy caching as GetDefaultFieldColor, applied to the self respawn colours per
        /// column.
        /// </summary>
        public List<List<UnitColor>> GetSelfRespawnSoldierColors() {
            if(selfRespawnSoldierColors != null)
                return selfRespawnSoldierColors;
            selfRespawnSoldierColors = tutorialSoldierColors.SelfRespawnColorsPerColumn;
            return selfRespawnSoldierColors;
        }

        /// <summary>
        /// Same lazy caching again, for the opponent side's per-column respawn colours.
        /// </summary>
        public List<List<UnitColor>> GetOpponentRespawnSoldierColors() {
            if(opponentRespawnSoldierColors != null)
                return opponentRespawnSoldierColors;
            opponentRespawnSoldierColors = tutorialSoldierColors.OpponentRespawnColorsPerColumn;
            return opponentRespawnSoldierColors;
        }

        /// <summary>
        /// Gives None for turn 1 and for any turn outside 2–4. For turns 2, 3 and 4 it gives Some
        /// with ten (colour, isSelf) pairs, in which each of the five colours appears once with
        /// true and once with false. For example, turn 2 starts with (Yellow, true) and ends with
        /// (Blue, false).
        /// </summary>
        public Option<List<Tuple<UnitColor, bool>>> GetOrderOfColorAndIsSelf(int turn) {
            // A fresh list is made on every call, so callers may change the returned list without
            // affecting later turns.
            var res = new List<Tuple<UnitColor, bool>>();
            switch(turn) {
                case 1:
                    // Turn 1 returns before anything is added, so res is simply dropped.
                    return Option<List<Tuple<UnitColor, bool>>>.None();
                case 2:
                    res.AddRange(new List<Tuple<UnitColor, bool>>(){
                        new Tuple<UnitColor, bool>(UnitColor.Yellow, true), //(5,3)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Green, true),  //(5,2)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Cyan, false),  //(2,4)が対象　yellow_dの黄の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Cyan, true),   //(4,1)へ移動して噛み合い
                        new Tuple<UnitColor, bool>(UnitColor.Yellow, false), //(4,7)が対象　yello_oulの黄の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Red, true),    //(1,2)から移動してbow攻撃
                        new Tuple<UnitColor, bool>(UnitColor.Blue, true),   //(2,2)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Red, false),   //(0,6)が対象　red_aulの赤の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Green, false),  //(2,6)が対象　green_augの緑の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Blue, false),   //(3,5)が対象　blue_ougの青の兵が登場
                    });
                    break;
                case 3:
                    res.AddRange(new List<Tuple<UnitColor, bool>>(){
                        new Tuple<UnitColor, bool>(UnitColor.Red, true),    //(3,1)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Yellow, true), //(5,1)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Green, false), //(0,6)が対象　green_aulの緑の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Green, true),  //(0,2)へ移動してbow攻撃　双方のgr_oがlvupして上部のgr_aoの背後のgreenの兵は退場
                        new Tuple<UnitColor, bool>(UnitColor.Cyan, true),   //(2,1)から移動してbow攻撃　(1,2)の緑の兵、(3,0)とgr_aoouの青の兵は退場
                        new Tuple<UnitColor, bool>(UnitColor.Blue, true),   //(4,1)から移動してbow攻撃
                        new Tuple<UnitColor, bool>(UnitColor.Yellow, false), //(0,4)が対象 yello_aulの黄の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Cyan, false),   //(4,4)が対象　cyan_aouの水色の兵が登場 gr_aoouのbaseは伸ばさない
                        new Tuple<UnitColor, bool>(UnitColor.Red, false),    //(2,6)が対象　red_augの赤の兵が登場
                        new Tuple<UnitColor, bool>(UnitColor.Blue, false)    //(3,5)が対象　blue_ougの青の兵が登場
                    });
                    break;
                case 4:
                    res.AddRange(new List<Tuple<UnitColor, bool>>(){
                        new Tuple<UnitColor, bool>(UnitColor.Green, true),  //(3,1)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Red, true), //(5,2)から移動
                        new Tuple<UnitColor, bool>(UnitColor.Cyan, true),  //(4,1)へ移動してbow攻撃
                        new Tuple<UnitColor, bool>(UnitColor.Yellow, true),   //(2,1)から移動してbow攻撃
                        new Tuple<UnitColor, bool>(UnitColor.Blue, true),    //(0,4)から移動してbow攻撃
                        new Tuple<UnitColor, bool>(UnitColor.Red, false),
                        new Tuple<UnitColor, bool>(UnitColor.Cyan, false),
                        new Tuple<UnitColor, bool>(UnitColor.Yellow, false),
                        new Tuple<UnitColor, bool>(UnitColor.Green, false),
                        new Tuple<UnitColor, bool>(UnitColor.Blue, false),   //(3,5)が対象　blue_ougの青の兵が登場
                    });
                    break;  
                // Any other turn number, including zero and negative values, also gives None.
                default:
                    return Option<List<Tuple<UnitColor, bool>>>.None();
            }
            // Only reached from turns 2–4, so Some always holds exactly ten entries here.
            return Option<List<Tuple<UnitColor, bool>>>.Some(res);
        }

        // チュートリアルバトルのスクリプトを取得する
        public IEnumerator<TutorialCommand> GetScript() {
            // One set is reused for every highlight group and cleared before each one.
            // Begin/EndHighlightUnits keep a reference to the set and read it only when their
            // delegates run. A Begin and its matching End therefore see the same locations only if
            // both run before the iterator advances to the next Clear.
            var highlightUnits = new HashSet<Square.SquareLoc>();
                
            // ゲーム開始
            yield return StartBattle();

            // ユニットおよび試合判定の説明
            yield return ExplainUnit();
            // The first group highlights (5,3) and (5,2), while SelfMove is given (4,1) and (5,1).
            // The highlighted squares and the operation squares are separate lists and can differ.
            highlightUnits.Clear();
            highlightUnits.Add(new Square.SquareLoc(5, 3));
            highlightUnits.Add(new Square.SquareLoc(5, 2));
            // The highlight is applied when this command's delegate runs and is removed by the
            // EndHighlightUnits that follows SelfMove.
            yield return BeginHighlightUnits(highlightUnits);
            // SelfMove finishes only when the controller's scripted-operation wait completes, so
            // the script blocks here until the player performs the expected operation.
            yield return SelfMove(new List<Square.SquareLoc>(){
                new Square.SquareLoc(4, 1),
                new Square.SquareLoc(5, 1)
            });
            // Removes the emphasis from the same locations, which are still in the set because
            // nothing has been cleared since Begin.
            yield return EndHighlightUnits(highlightUnits);

            // 試合判定・操作時間の説明
            yield return ExplanationMatch();
            // The timer explanation comes right after the match explanation, both as SelfOperation
            // commands.
            yield return ExplanationOperationTime();

            // A single opponent swap from (2,7) to (3,7), sent through the controller as one
            // PlayerOperation.
            yield return OpponentMove(new List<MoveOperation>(){
                new MoveOperation(2, 7, 3, 7),
            });

            // 攻撃の説明
            yield return ExplanationMatchAndAttack();
            // A BeforeAttack command with one talk page, placed between the BeforeChain
            // explanation and the AfterAttack attack-area explanation.
            yield return ExplanationAttack();
            // Walks through the attack areas of Blue, Yellow and Green in turn, each ended by a
            // tap.
            yield return ExplainAttackArea();
            // The second group: (0,2) and (1,2) are emphasised while the player performs the
            // operation on (2,1) and (2,2).
            highlightUnits.Clear();
            highlightUnits.Add(new Square.SquareLoc(0, 2));
            highlightUnits.Add(new Square.SquareLoc(1, 2));
            yield return BeginHighlightUnits(highlightUnits);
            yield return SelfMove(new List<Square.SquareLoc>(){
                new Square.SquareLoc(2, 1),
                new Square.SquareLoc(2, 2)
            });
            yield return EndHighlightUnits(highlightUnits);

            // The third group has four highlighted squares and a three-location operation along
            // column 5.
            highlightUnits.Clear();
            highlightUnits.Add(new Square.SquareLoc(3, 0));
            highlightUnits.Add(new Square.SquareLoc(4, 0));
            highlightUnits.Add(new Square.SquareLoc(3, 2));
            highlightUnits.Add(new Square.SquareLoc(4, 2));
            yield return BeginHighlightUnits(highlightUnits);
            yield return SelfMove(new List<Square.SquareLoc>(){
                new Square.SquareLoc(5, 0),
                new Square.SquareLoc(5, 1),
                new Square.SquareLoc(5, 2)    
            });
            yield return EndHighlightUnits(highlightUnits);

            // The moves are added in list order, so the unit moved from (4,7) to (4,6) is then
            // moved on to (5,6) within the same operation.
            yield return OpponentMove(new List<MoveOperation>(){
                new MoveOperation(4, 7, 4, 6),
                new MoveOperation(4, 6, 5, 6),
                new MoveOperation(2, 4, 3, 4),
            });

            // 速度順の説明  黄、緑、水、青、黄d、赤
            yield return ExplanationSpeedOrder();

            // 押し出し力の説明
            yield return ExplanationPushPowerIntroduction();
            // Two AfterAttack talk commands in a row: one page, then two pages about the bow.
            yield return ExplanationPushPower();
            yield return ExplanationPushPowerBow();
            // ExplanationBeforePush and the Push after it both carry BeforePush; the talk page
            // comes first because it is yielded first.
            yield return ExplanationBeforePush();
            // The push counts go to AddPushCount as given: (1,1) first, then (4,1).
            yield return Push(new List<Tuple<int, int>>() {
                new Tuple<int, int>(1, 1),
                new Tuple<int, int>(4, 1),
            });
            // Three talk pages with the push-limit effect shown, waiting for a tap before the
            // final page.
            yield return ExplanationAfterPush();

            // 敵を殲滅せよ
            yield return Talk(TutorialCommand.CommandType.SelfOperation, 2);
            // Ten highlighted squares, rows 2 and 3 in columns 0 and 2–5, paired with a
            // six-location operation along row 1.
            highlightUnits.Clear();
            highlightUnits.Add(new Square.SquareLoc(0, 2));
            highlightUnits.Add(new Square.SquareLoc(0, 3));
            highlightUnits.Add(new Square.SquareLoc(2, 2));
            highlightUnits.Add(new Square.SquareLoc(2, 3));
            highlightUnits.Add(new Square.SquareLoc(3, 2));
            highlightUnits.Add(new Square.SquareLoc(3, 3));
            highlightUnits.Add(new Square.SquareLoc(4, 2));
            highlightUnits.Add(new Square.SquareLoc(4, 3));
            highlightUnits.Add(new Square.SquareLoc(5, 2));
            highlightUnits.Add(new Square.SquareLoc(5, 3));
            yield return BeginHighlightUnits(highlightUnits);
            yield return SelfMove(new List<Square.SquareLoc>(){
                new Square.SquareLoc(5, 1),
                new Square.SquareLoc(4, 1),
                new Square.SquareLoc(3, 1),
                new Square.SquareLoc(2, 1),
                new Square.SquareLoc(1, 1),
                new Square.SquareLoc(0, 1),
            });
            // This End must run before the Clear below, or it would deemphasise the next group's
            // squares instead.
            yield return EndHighlightUnits(highlightUnits);

            // The last highlight group covers (1,3) and (1,4) for an operation on (1,1) and (1,2).
            highlightUnits.Clear();
            highlightUnits.Add(new Square.SquareLoc(1, 3));
            highlightUnits.Add(new Square.SquareLoc(1, 4));
            yield return BeginHighlightUnits(highlightUnits);
            yield return SelfMove(new List<Square.SquareLoc>(){
                new Square.SquareLoc(1, 1),
                new Square.SquareLoc(1, 2),
            });
            yield return EndHighlightUnits(highlightUnits);

            // Chained like the earlier opponent move: (1,6) to (1,5), then that unit on to (2,5),
            // plus (4,6) to (4,5).
            yield return OpponentMove(new List<MoveOperation>(){
                new MoveOperation(1, 6, 1, 5),
                new MoveOperation(1, 5, 2, 5),
                new MoveOperation(4, 6, 4, 5),
            });

            // Empty AfterAttack commands show nothing but keep their place in the sequence. With
            // them, the kill explanations are the fourth, sixth and eighth AfterAttack commands
            // here, and removing one shifts every later explanation one step earlier.
            yield return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;}
                );
            yield return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;}
                );
            yield return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;}
                );
            // Three talk pages after the fourth AfterAttack in this stretch.
            yield return KillExplanationOneOpponent();
            yield return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;}
                );
            // Two talk pages after the sixth AfterAttack.
            yield return KillExplanationTwoOpponent();
            yield return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;}
                );
            // Two pages after the eighth AfterAttack, closing this run of attack explanations.
            yield return KillExplanationOneSelf();

            // 速度順での押し出し　赤兵
            yield return Push(new List<Tuple<int, int>>() {
                new Tuple<int, int>(3, 1),
                new Tuple<int, int>(2, 1),
                new Tuple<int, int>(1, 1),
            });

            // スキル発動の説明
            yield return ExplainSkill(UnitColor.Red);
            // Only Red gets the full skill explanation. Cyan, Green and Yellow are force-charged
            // and wait for a skill tap with no talk.
            yield return TouchSkill(UnitColor.Cyan);
            yield return TouchSkill(UnitColor.Green);
            yield return TouchSkill(UnitColor.Yellow);

            // The last scripted opponent operation, with chained moves (1,6) to (1,7) to (0,7) and
            // a separate move (3,6) to (3,5).
            yield return OpponentMove(new List<MoveOperation>(){
                new MoveOperation(1, 6, 1, 7),
                new MoveOperation(1, 7, 0, 7),
                new MoveOperation(3, 6, 3, 5),
            });

            // 終了
            yield return EndBattle();

            // The final command; its EndScript type, with an empty animation, is the last value
            // the iterator yields.
            yield return new TutorialCommand(
                TutorialCommand.CommandType.EndScript,
                delegate {return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;}
                );                    
        }

        /// <summary>
        /// Defers TalkAnim until the command's delegate runs, so nothing is shown while the
        /// iterator is only advancing.
        /// </summary>
        TutorialCommand Talk(TutorialCommand.CommandType commandType, int pageCount) {
            return new TutorialCommand(commandType, () => TalkAnim(pageCount));
        }

        /// <summary>
        /// The block completes only when TalkRoot.Next calls the action it was given. The touch
        /// effect stays visible for all pageCount pages and is hidden just before the callback
        /// continues the sequence.
        /// </summary>
        AnimationBlockLibrary.AnimationBlock TalkAnim(int pageCount, bool needHideWindowOnFinish = true) {
            // The touch effect is shown before Next is called, so the prompt is already up when
            // the first page appears.
            return new AnimationBlockLibrary.SingleAnimation(callback => {
                effectMaster.ShowTouchEffect();
                TalkRoot.Next(pageCount, () => {
                    effectMaster.HideTouchEffect();
                    callback();
                }, needHideWindowOnFinish);
            });
        }

        /// <summary>
        /// Three steps in order: begin the operation effects, wait for the controller to see the
        /// scripted operation, then end the effects. All of them use the same opes list.
        /// </summary>
        TutorialCommand SelfMove(List<Square.SquareLoc> opes) {
            return new TutorialCommand(
                TutorialCommand.CommandType.SelfOperation,
                delegate {
                    // Built inside the delegate, so each run of the command creates a new
                    // collection.
                    var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
                    anim.Add(effectMaster.BeginSelfScriptingOperationAnim(opes));
                    anim.Add(controller.AwaitSelfScriptingOperationAnim(opes));
                    anim.Add(effectMaster.EndSelfScriptingOperationAnim(opes));
                    return anim;
                }
            );
        }

        /// <summary>
        /// Builds one PlayerOperation holding one OperationMove per MoveOperation, in list order.
        /// Each move wraps a single SwapMove from (srcX,srcY) to (destX,destY).
        /// </summary>
        TutorialCommand OpponentMove(List<MoveOperation> opes) {
            return new TutorialCommand(
                TutorialCommand.CommandType.OpponentOperation,
                delegate {
                    var operation = new PlayerOperation();
                    opes.ForEach(moveOpe => {
                        operation.operations.Add(
                            new PlayerOperation.OperationMove(
                                new List<Unit.SwapMove>(){
                                    new Unit.SwapMove(new Square.SquareLoc(moveOpe.srcX, moveOpe.srcY),
                                        new Square.SquareLoc(moveOpe.destX, moveOpe.destY))
                                }
                            )
                        );
                    });
                    // The command's animation is whatever the controller returns for sending this
                    // operation.
                    return controller.SendOpponentOperation(operation);
                }
            );
        }

        /// <summary>
        /// Matches locations against every normal square on the field. Units come out in field
        /// order, not set order, and a location with no normal square adds nothing.
        /// </summary>
        TutorialCommand BeginHighlightUnits(ICollection<Square.SquareLoc> locs) {
            return new TutorialCommand(
                TutorialCommand.CommandType.SelfOperation,
                delegate {
                    var unitsReqList = Singletons.field.AllNormalSquares
                        .Where(sq => locs.Contains(sq.location))
                        .Select(sq => sq.unit).ToList();
                    // Applied synchronously while the delegate runs, so the empty animation
                    // returned next does not delay the script.
                    effectMaster.EmphasizeUnits(unitsReqList, "Emphasize");
                    return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
                }
            );
        }

        /// <summary>
        /// Mirrors BeginHighlightUnits with the same location filter and passes both flags as true
        /// to DeemphasizeUnits.
        /// </summary>
        TutorialCommand EndHighlightUnits(ICollection<Square.SquareLoc> locs) {
            return new TutorialCommand(
                TutorialCommand.CommandType.SelfOperation,
                delegate {
                    var unitsReqList = Singletons.field.AllNormalSquares
                        .Where(sq => locs.Contains(sq.location))
                        .Select(sq => sq.unit).ToList();
                    effectMaster.DeemphasizeUnits(unitsReqList, true, true);
                    return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
                }
            );
        }

        /// <summary>
        /// The whole collection is built when ExplainUnit is called, which is when the iterator
        /// reaches it; the delegate then only returns that prebuilt block. The order is talk,
        /// region effect, tap, talk, captain-only effect, tap, talk.
        /// </summary>
        TutorialCommand ExplainUnit() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(TalkAnim(2));
            anim.Add(effectMaster.BeginSelfRegionAnim());
            anim.Add(TalkAnim(1));
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndSelfRegionAnim());
            anim.Add(TalkAnim(1));
            anim.Add(effectMaster.BeginOnlyCaptainAnim());
            anim.Add(TalkAnim(1));
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndOnlyCaptainAnim());
            anim.Add(TalkAnim(1));
            return new TutorialCommand(TutorialCommand.CommandType.SelfOperation, () => anim);
        }

        /// <summary>
        /// Needs a non-empty collection whose units have different y values: First throws on empty
        /// input and SortedDictionary.Add throws on a duplicate key. For example, units at (5,1),
        /// (5,2) and (5,3) are keyed 1, 2 and 3 and passed in that order, with the first unit's
        /// colour.
        /// </summary>
        Field.FieldAnimationWithEnd HighlightMatch(ICollection<Unit> units) {
            bool isStraight;
            isStraight = units.First().Square.location.y == units.Last().Square.location.y;
            var sortedUnits = new SortedDictionary<int, Unit>();
            // Keyed by y so the field receives the units sorted by row whatever order they came
            // in.
            foreach (var unit in units) {
                sortedUnits.Add(unit.Square.location.y, unit);
            }
            return Singletons.field.HighlightMatchSet(
                sortedUnits, //一旦ソートされた新しいDictionary<int, Unit>を作る
                units.First().Color
                );
        }

        /// <summary>
        /// The units and the field's match-highlight animation pair are fetched when the iterator
        /// reaches this command, not when its delegate runs. The emphasis and highlight stay until
        /// a tap, after which both are undone in the same order.
        /// </summary>
        TutorialCommand ExplanationMatch() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(TalkAnim(1));
            var unitsReqList = new List<Unit>(new Square.SquareLoc[]{
                new Square.SquareLoc(5, 1),
                new Square.SquareLoc(5, 2),
                new Square.SquareLoc(5, 3),
            }.Select(loc => Singletons.field.GetNormalSquare(loc).unit));
            // The returned pair gives the highlight anim and its endAnim, which are added on
            // either side of the tap wait.
            var fieldAnimWithEnd = HighlightMatch(unitsReqList);
            anim.Add(effectMaster.BeginUnitsEmphasize(unitsReqList));
            anim.Add(fieldAnimWithEnd.anim);
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndUnitsEmphasize(unitsReqList));
            anim.Add(fieldAnimWithEnd.endAnim);
            return new TutorialCommand(TutorialCommand.CommandType.SelfOperation, () => anim);
        }

        /// <summary>
        /// The timer explanation effect stays on for both talk pages and ends right after them.
        /// </summary>
        TutorialCommand ExplanationOperationTime() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(effectMaster.BeginTimerExplanationAnim());
            anim.Add(TalkAnim(2));
            anim.Add(effectMaster.EndTimerExplanationAnim());
            return new TutorialCommand(TutorialCommand.CommandType.SelfOperation, () => anim);
        }

        /// <summary>
        /// Hides every self-owned unit except (5,1), (5,2), (5,3) and (3,3) during one talk page,
        /// then shows them again. It is a BeforeChain command, unlike the SelfOperation
        /// explanations.
        /// </summary>
        TutorialCommand ExplanationMatchAndAttack() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(TalkAnim(1));
            var ignoreUnits = new List<Square.SquareLoc>(){
                new Square.SquareLoc(5, 1),
                new Square.SquareLoc(5, 2),
                new Square.SquareLoc(5, 3),
                new Square.SquareLoc(3, 3),
            };
            // Ownership is compared with the self player at the moment the iterator reaches this
            // command.
            var unitList = Singletons.field.AllNormalSquares
                .Where(sq => sq.Owner == Singletons.players.SelfPlayer)
                .Where(sq => !ignoreUnits.Contains(sq.location))
                .Select(sq => sq.unit).ToList();
            anim.Add(effectMaster.BeginNonDisplayUnitsAnim(unitList));
            anim.Add(TalkAnim(1));
            anim.Add(effectMaster.EndNonDisplayUnitsAnim(unitList));
            return new TutorialCommand(TutorialCommand.CommandType.BeforeChain, () => anim);
        }

        TutorialCommand ExplanationAttack() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(TalkAnim(1));
            return new TutorialCommand(TutorialCommand.CommandType.BeforeAttack, () => anim);
        }

        /// <summary>
        /// Two talk pages with the captain charge effect for the colour, then three more pages. It
        /// then waits for the player to open the captain detail, talks, force-charges, prompts for
        /// the skill tap, waits for it and ends with one page.
        /// </summary>
        TutorialCommand ExplainSkill(UnitColor color) {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(TalkAnim(2));
            anim.Add(effectMaster.BeginCaptainChargeAnim(color));
            anim.Add(effectMaster.EndCaptainChargeAnim(color));
            anim.Add(TalkAnim(3));
            // Not added to anim itself; it is handed to the controller's detail-opening wait,
            // which decides when it plays.
            var tapCaptainAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
            tapCaptainAnim.Add(effectMaster.OpenedCaptainGUIDetailAnim(color));
            tapCaptainAnim.Add(WaitUntilTouch(2.0f)); //タップしたら1秒以内にリスナーから外されるが、最終的に外さないと検知されないのでTimeoutがある
            tapCaptainAnim.Add(TalkAnim(1));
            tapCaptainAnim.Add(effectMaster.EndCaptainGUIDetailAnim(color));
            // The detail-prompt effect starts before the wait that is given tapCaptainAnim.
            anim.Add(effectMaster.BeginCaptainGUIDetailAnim(color));
            anim.Add(controller.AwaitOpeningCpatainDetailAnim(color, tapCaptainAnim));
            anim.Add(TalkAnim(2));
            // Charging is forced so the skill tap that follows is possible regardless of battle
            // state.
            anim.Add(controller.ForceCharge(color));
            anim.Add(TalkAnim(1));
            anim.Add(effectMaster.BeginAwaitSkillTapAnim(color));
            anim.Add(controller.AwaitSelfScriptingPrimeSkillAnim(color));
            anim.Add(this.WaitForSeconds(0.4f)); //押したボタンが収まりきるまで待つ
            anim.Add(effectMaster.EndAwaitSkillTapAnim(color));
            anim.Add(TalkAnim(1));
            return new TutorialCommand(TutorialCommand.CommandType.SelfOperation, () => anim);
        }

        /// <summary>
        /// The charge, tap prompt, tap wait and settle delay from ExplainSkill, without any talk
        /// pages.
        /// </summary>
        TutorialCommand TouchSkill(UnitColor color) {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(controller.ForceCharge(color));
            anim.Add(effectMaster.BeginAwaitSkillTapAnim(color));
            anim.Add(controller.AwaitSelfScriptingPrimeSkillAnim(color));
            anim.Add(this.WaitForSeconds(0.4f)); //押したボタンが収まりきるまで待つ
            anim.Add(effectMaster.EndAwaitSkillTapAnim(color));
            return new TutorialCommand(TutorialCommand.CommandType.SelfOperation, () => anim);
        }

        /// <summary>
        /// Three talk pages, then for Blue, Yellow and Green in that order: show the area, one
        /// page, a tap, hide the area.
        /// </summary>
        TutorialCommand ExplainAttackArea() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(TalkAnim(3));
            anim.Add(effectMaster.BeginAttackAreaAnim(UnitColor.Blue));
            anim.Add(TalkAnim(1));
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndAttackAreaAnim(UnitColor.Blue));
            anim.Add(effectMaster.BeginAttackAreaAnim(UnitColor.Yellow));
            anim.Add(TalkAnim(1));
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndAttackAreaAnim(UnitColor.Yellow));
            anim.Add(effectMaster.BeginAttackAreaAnim(UnitColor.Green));
            anim.Add(TalkAnim(1));
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndAttackAreaAnim(UnitColor.Green));
            return new TutorialCommand(TutorialCommand.CommandType.AfterAttack, () => anim);
        }

        /// <summary>
        /// The speed-order effect is shown, one page is read, a follow-up effect plays, and a tap
        /// ends the effect.
        /// </summary>
        TutorialCommand ExplanationSpeedOrder() {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(effectMaster.BeginSpeedOrderAnim());
            anim.Add(TalkAnim(1));
            anim.Add(effectMaster.AfterSpeedOrderTalkAnim());
            anim.Add(WaitUntilTouch());
            anim.Add(effectMaster.EndSpeedOrderAnim());
            return new TutorialCommand(TutorialCommand.CommandType.AfterChain, () => anim);
        }

        /// <summary>
        /// Hides the controller's skill touch effects before the first turn begins.
        /// </summary>
        TutorialCommand StartBattle() {
            return new TutorialCommand(
                TutorialCommand.CommandType.BeforeTurnBegin,
                delegate {
                    return new AnimationBlockLibrary.SingleAnimation(() => {
                        controller.HideSkillTouchEffects();
                    });
                }
            );
        }

        TutorialCommand StartTimer() {
            return new TutorialCommand(
                TutorialCommand.CommandType.StartTimer,
                delegate {
                    var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    seq.Add(() => effectMaster.EnableAllCaptainGUI());
                    seq.Add(MainLoop.StartNormalPush());
                    seq.Add(controller.ShowSkillTouchEffects);
                    seq.Add(Singletons.field.ResetFrontPushPower());
                    return seq;
                }
            );
        }

        TutorialCommand StartCalculationAI() {
            return new TutorialCommand(
                TutorialCommand.CommandType.StartCaluculationAI,
                delegate { return AnimationBlockLibrary.AnimationBlock.EmptyAnimation; }
            );
        }

        /// <summary>
        /// The push-flag effect stays on for a single talk page.
        /// </summary>
        TutorialCommand ExplanationPushPowerIntroduction() {
            return new TutorialCommand(
                TutorialCommand.CommandType.BeforeAttack,
                delegate {
                    var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    seq.Add(effectMaster.BeginPushFlagAnim());
                    seq.Add(TalkAnim(1));
                    seq.Add(effectMaster.EndPushFlagAnim());
                    return seq;
                }
            );
        }

        /// <summary>
        /// One AfterAttack talk page, with the collection built fresh each time the delegate runs.
        /// </summary>
        TutorialCommand ExplanationPushPower() {
            return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {
                    var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    seq.Add(TalkAnim(1));
                    return seq;
                }
            );
        }

        /// <summary>
        /// Two AfterAttack talk pages in a new collection per run.
        /// </summary>
        TutorialCommand ExplanationPushPowerBow() {
            return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {
                    var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    seq.Add(TalkAnim(2));
                    return seq;
                }
            );
        }

        /// <summary>
        /// A single talk page returned directly, not wrapped in a collection.
        /// </summary>
        TutorialCommand ExplanationBeforePush() {
            return new TutorialCommand(
                TutorialCommand.CommandType.BeforePush,
                delegate {
                    return TalkAnim(1);
                }
            );
        }

        /// <summary>
        /// One page, then the push-limit effect with one page and a tap, then a final page after
        /// the effect ends.
        /// </summary>
        TutorialCommand ExplanationAfterPush() {
            return new TutorialCommand(
                TutorialCommand.CommandType.AfterPush,
                delegate {
                    var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    seq.Add(TalkAnim(1));
                    seq.Add(effectMaster.BeginPushLimitAnim());
                    seq.Add(TalkAnim(1));
                    seq.Add(WaitUntilTouch());
                    seq.Add(effectMaster.EndPushLimitAnim());
                    seq.Add(TalkAnim(1));
                    return seq;
                }
            );
        }

        /// <summary>
        /// Runs each AddPushCount command at once, with a null argument, in collection order when
        /// the delegate runs, then returns an empty animation. For (3,1), (2,1), (1,1) it calls
        /// AddPushCount(3,1), then (2,1), then (1,1).
        /// </summary>
        TutorialCommand Push(ICollection<Tuple<int, int>> columnPowers) {
            return new TutorialCommand(
                TutorialCommand.CommandType.BeforePush,
                delegate {
                    foreach (var columnPower in columnPowers) {
                        MainLoop.AddPushCount(columnPower.Item1, columnPower.Item2).Execute(null);
                    }
                    return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
                }
            );
        }

        /// <summary>
        /// Three AfterAttack talk pages.
        /// </summary>
        TutorialCommand KillExplanationOneOpponent() {
            return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {
                    return TalkAnim(3);
                }
            );
        }

        /// <summary>
        /// Two AfterAttack talk pages.
        /// </summary>
        TutorialCommand KillExplanationTwoOpponent() {
            return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {
                    return TalkAnim(2);
                }
            );
        }

        /// <summary>
        /// Two AfterAttack talk pages, the last in this run of attack explanations.
        /// </summary>
        TutorialCommand KillExplanationOneSelf() {
            return new TutorialCommand(
                TutorialCommand.CommandType.AfterAttack,
                delegate {
                    return TalkAnim(2);
                }
            );
        }

        /// <summary>
        /// Runs as the BeforeReward command. It waits one second, then for a tap, then shows two
        /// talk pages.
        /// </summary>
        TutorialCommand EndBattle() {
            return new TutorialCommand(
                TutorialCommand.CommandType.BeforeReward,
                delegate{
                    var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    seq.Add(this.WaitForSeconds(1.0f));
                    seq.Add(WaitUntilTouch());
                    seq.Add(TalkAnim(2));
                    return seq;
                }
            );
        }

        TutorialCommand Popup(TutorialCommand.CommandType commandType, string message) {
            return new TutorialCommand(commandType, delegate {
                return new AnimationBlockLibrary.SingleAnimation(callback => {
                    OkCancelPopup.OpenDialog(message, gameObject.scene, callback, callback);
                });
            });
        }

        /// <summary>
        /// Enables the overlay, registers a one-shot click listener, then shows the touch effect.
        /// onClick is declared as null first so the lambda can refer to itself when it removes its
        /// own listener. The callback runs only after the effect is hidden.
        /// </summary>
        AnimationBlockLibrary.AnimationBlock WaitUntilTouch() {
            return new AnimationBlockLibrary.SingleAnimation(callback => {
                overlayRaycaster.enabled = true;
                UnityAction<PointerEventData> onClick = null;
                onClick = eventData => {
                    overlayRaycaster.enabled = false;
                    overlayEventTrigger.PointerClick.RemoveListener(onClick);
                    effectMaster.HideTouchEffect();
                    callback.SafeCall();
                };
                overlayEventTrigger.PointerClick.AddListener(onClick);
                effectMaster.ShowTouchEffect();
            });
        }

        /// <summary>
        /// Runs the wait as a coroutine on this component. Unlike the plain WaitUntilTouch, it does
        /// not show the touch effect.
        /// </summary>
        AnimationBlockLibrary.AnimationBlock WaitUntilTouch(float timeoutSec) {
            return new AnimationBlockLibrary.SingleAnimation(callback => {
                StartCoroutine(WaitUntilTouchOrTimeout(timeoutSec, callback));
            });
        }

        /// <summary>
        /// The waiting flag makes the cleanup run once: a tap clears it and ends the wait. On a
        /// timeout, onClick(null) performs the same cleanup and callback, and a later tap finds the
        /// flag cleared and does nothing.
        /// </summary>
        IEnumerator WaitUntilTouchOrTimeout(float timeoutSec, Action callback) {
            overlayRaycaster.enabled = true;
            var waitingTouchOrTimeout = true;
            UnityAction<PointerEventData> onClick = null;
            onClick = eventData => {
                if (!waitingTouchOrTimeout)
                    return;
                waitingTouchOrTimeout = false;
                overlayRaycaster.enabled = false;
                overlayEventTrigger.PointerClick.RemoveListener(onClick);
                callback.SafeCall();
            };
            overlayEventTrigger.PointerClick.AddListener(onClick);
            // The wait condition reads the same flag the click handler clears, so a tap ends it
            // before timeoutSec.
            var timeoutChecker = new WaitWhileWithTimeout(() => waitingTouchOrTimeout, timeoutSec);
            yield return timeoutChecker;
            // Only the timeout path calls onClick here; after a tap the flag is already false and
            // the handler has already run.
            if (timeoutChecker.IsTimeout)
                onClick(null);
        }
    }
}
