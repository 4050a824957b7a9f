/*
 * Runs one battle from setup to result in a Unity scene. Init starts a dialogue search for both
 * sides' captains. BeginCore places captains, fills the field and fires before-battle passive
 * skills, and BeginAnim arranges those results into the opening presentation. Subclasses supply
 * Begin, BeginTurn, PerformTurn and PerformGameOver; each turn runs the shared main loop through
 * PerformTurnCore, then PerformTurnCallback either starts the next turn or ends the game. Self
 * operations build up in currentTurn through the Request methods, and an operation can be checked
 * with VerifyValidOperation and with a board hash compared by VerifyPreviousOperationHash.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Constants;
using static Belretec.Battle.BackupScene;
using UnityEngine;

namespace Belretec.Battle {
    /// <summary>
    /// Abstract base for battle controllers; it can also be duplicated through the logical clone
    /// system, where LogicalCloneInit copies state and UpdateLogicalCloneReferences then remaps the
    /// singletons reference.
    /// </summary>
    public abstract class Controller : MonoBehaviour, ILogicalCloneInitable<Controller> {
        [SerializeField] private Singletons singletons;

        /// <summary>
        /// currentTurn is created here so that TurnCount and BeginFirstTurn can read it before any
        /// turn has begun.
        /// </summary>
        protected Controller() { currentTurn = new OneTurn(); }

        public Singletons Singletons { get { return singletons; } }

        protected Field Field { get { return Singletons.field; } }

        public int TurnTime { get { return Singletons.battleValues.turnTime; } }
        public TalkSearchResultWithDialogue TalkSearchResult { get; protected set; }

        protected SceneBackup sceneBackup;

        // バトル用変数
        protected BattlePlayerStatus gameOver;

        /// <summary>
        /// Holds the current turn's operations, the board hash from the end of the previous turn,
        /// the main loop count and the turn number; BeginTurnCore replaces it with a new instance
        /// each turn.
        /// </summary>
        protected OneTurn currentTurn;

        /// <summary>
        /// Swaps of a self move that is still being built; null means no move is in progress, and
        /// RequestFinishSelfOperationMove turns the buffered swaps into one operation.
        /// </summary>
        private List<Unit.SwapMove> inProgressSelfMove;

        protected ControlState CurrentControlState { get; set; }

        public bool WaitingForSelfOperation {
            get { return CurrentControlState == ControlState.WaitingForSelfOperation; }
        }

        public bool FinishingForSelfOperation {
            get { return CurrentControlState == ControlState.FinishingSelfOperation; }
        }

        public bool GameHasEnded { get { return CurrentControlState == ControlState.GameOver; } }
        public bool BattleTesting { get { return CurrentControlState == ControlState.IsBattleTest; } }

        /// <summary>
        /// None is an alias with the same value as Undefined, so a comparison against either name
        /// matches both.
        /// </summary>
        public enum ControlState {
            Undefined,
            GameOver,
            Beginning,
            WaitingForSelfOperation,
            WaitingForOpponentOperation,
            FinishingSelfOperation,
            FinishingOpponentOperation,
            PerformingTurn,
            IsBattleTest,
            WaitingForCaptainDetail,

            // The single player controller names the state before the battle starts so.
            None = Undefined,
        };

        protected class OneTurn {
            public PlayerOperation selfOperation, opponentOperation;
            public int previousHash, loopCount, turnCount;

            /// <summary>
            /// The fields are assigned one by one into a new instance, so later changes to the
            /// clone's counters and hash do not touch the source turn.
            /// </summary>
            public static OneTurn Clone(OneTurn source) {
                var ret = new OneTurn();
                ret.selfOperation = source.selfOperation;
                ret.opponentOperation = source.opponentOperation;
                ret.previousHash = source.previousHash;
                ret.loopCount = source.loopCount;
                ret.turnCount = source.turnCount;
                return ret;
            }
        }

        // true にすると 操作に関する検証が常に失敗する
        [SerializeField] protected bool testVerifyValidOperation;
        /// <summary>
        /// When set, VerifyPreviousOperationHash returns false no matter what hash it is given.
        /// </summary>
        [SerializeField] protected bool testVerifyPreviousOperationHash;


        public abstract void Begin();

        protected abstract void BeginTurn();

        protected abstract void PerformTurn();

        protected abstract void PerformGameOver(BattleResultType resultType);
        public abstract void PauseStart();
        public abstract void PauseEnd();

        /// <summary>
        /// Card ids are collected as soon as Init is called, but the dialogue search only starts
        /// when the returned animation plays; TalkSearchResult stays unset until the search calls
        /// back, so BeginVoiceAnim must not run before this animation completes.
        /// </summary>
        public AnimationBlock Init(Singletons singletons) {
            InitCore(singletons);

            var playerCardIds = new List<long>();
            foreach (var captain in
                singletons.players.SelfPlayer.camp.GetAllCaptains()) {
                playerCardIds.Add(captain.CardData.id);
            }

            var enemyCardIds = new List<long>();
            foreach (var captain in
                singletons.players.OpponentPlayer.camp.GetAllCaptains()) {
                enemyCardIds.Add(captain.CardData.id);
            }

            return new AnimationBlockLibrary.SingleAnimation(cb => {
                TalkSearchResultWithDialogue tsr = null;
                // tsr is declared before the call so the completion lambda can capture it; the
                // lambda reads the value returned by Search.
                tsr = DialogueStorage.Search(playerCardIds, enemyCardIds,
                    TalkConst.BattleAndResultSituations, () => {
                        TalkSearchResult = tsr;
                        cb();
                    });
            });
        }

        /// <summary>
        /// Subclass overrides need to keep this base behaviour, because the singletons field and
        /// sceneBackup are first set here.
        /// </summary>
        protected virtual void InitCore(Singletons singletons) {
            this.singletons = singletons;
            sceneBackup = new SceneBackup();
        }

        /// <summary>
        /// LogicalClone に必要な初期化を行います。
        /// </summary>
        /// <param name="source">コピー元。</param>
        public void LogicalCloneInit(Controller source, LogicalCloneManager cm) {
            // The source-to-clone mapping is registered before the fields are copied, so that
            // later reference updates can find this object as the clone of the source.
            cm.RegisterObject(source, this);

            // フィールドコピー
            CopyFields(source);
        }

        public void UpdateLogicalCloneReferences(LogicalCloneManager cm) {
            // CopyFields first copies the source's singletons reference; here the clone manager
            // swaps it for the matching cloned object.
            cm.UpdateThis(ref singletons);
        }

        protected virtual void CopyFields(Controller source) {
            singletons = source.singletons;

            // 同じ状態に矯したいから、コピーしちゃいましょう
            gameOver = source.gameOver;
            // The turn is cloned so turn counters and hashes move independently, while the
            // in-progress swap list on the next line stays one shared List instance.
            currentTurn = OneTurn.Clone(source.currentTurn);
            inProgressSelfMove = source.inProgressSelfMove;

            TalkSearchResult = source.TalkSearchResult;
        }

        public virtual bool CanCloseLoading { get { return true; } }
        public virtual void RequestCloseLoading() { }

        /// <summary>
        /// The battle logic runs right away: passive skills are triggered and the analyzer is told
        /// the battle began. Placement and field filling come back as animations for BeginAnim to
        /// play later, with both players' placements in one parallel collection.
        /// </summary>
        protected void BeginCore(out AnimationBlock placeCaptainsAnim, out AnimationBlock initFieldAnim,
            out BeforeBattleTriggeredPassiveSkill.BeforeBattleTriggeredPassiveSkillResponse passiveSkillResponse) {
            var pca = new ParallelAnimationCollection();

            placeCaptainsAnim = pca;

            pca.Add(PlaceCaptainsForPlayer(Singletons.players.SelfPlayer));
            pca.Add(PlaceCaptainsForPlayer(Singletons.players.OpponentPlayer));

            initFieldAnim = InitField();

            passiveSkillResponse = BeforeBattleTriggeredPassiveSkill.TriggerAll(Singletons);

            if (Singletons.battleAnalyzer != null) {
                Singletons.battleAnalyzer.BeginBattle();
            }
        }

        protected virtual AnimationBlock InitField() {
            return Field.FillAllEmptySquares();
        }

        /// <summary>
        /// Playback order: preAnim first. Then the start voice plays alongside a sequence made of
        /// the intro, followed by the entry animation running in parallel with the passive skill
        /// display.
        /// </summary>
        protected AnimationBlock BeginAnim(AnimationBlock preAnim,
            AnimationBlock placeCaptainsAnim, AnimationBlock initFieldAnim,
            BeforeBattleTriggeredPassiveSkill.BeforeBattleTriggeredPassiveSkillResponse passiveSkillResponse) {
            var scAll = new SequentialAnimationCollection();
            scAll.Add(preAnim);

            var pcAll = new ParallelAnimationCollection();
            scAll.Add(pcAll);

            pcAll.Add(BeginVoiceAnim());

            var scIntoEntry = new SequentialAnimationCollection();
            pcAll.Add(scIntoEntry);

            scIntoEntry.Add(IntroAnim());

            var pcEntryPassive = new ParallelAnimationCollection();
            scIntoEntry.Add(pcEntryPassive);

            pcEntryPassive.Add(EntryAnim(placeCaptainsAnim, initFieldAnim));
            pcEntryPassive.Add(PassiveSkillAnim(passiveSkillResponse));

            return scAll;
        }

        protected AnimationBlock IntroAnim() {
            var sc = new SequentialAnimationCollection();
            sc.Add(singletons.battleGUI.introduction.Show());
            sc.Add(singletons.battleGUI.BaseFrameSlide());

            return sc;
        }

        /// <summary>
        /// The loop over squares runs when this method is called, not when the animation plays.
        /// Only units already on normal squares at that point get an entry animation, all played
        /// together after placement, field fill and highlight removal.
        /// </summary>
        protected AnimationBlock EntryAnim(AnimationBlock placeCaptainsAnim, AnimationBlock initFieldAnim) {
            var sc = new SequentialAnimationCollection();

            var pca1 = new ParallelAnimationCollection();
            sc.Add(pca1);

            // アニメーションを追加
            pca1.Add(placeCaptainsAnim);
            pca1.Add(initFieldAnim);

            {
                // エリアハイライトを消去
                sc.Add(() => Singletons.field.HighlightSelfAreaOff());
                // 移動可能なユニットのハイライトを消去
                sc.Add(() => Singletons.field.HighlightSelfSoldierOff());
            }

            var pca2 = new ParallelAnimationCollection();
            sc.Add(pca2);

            foreach (Square square in Field.AllNormalSquares) {
                var unit = square.unit;
                if (unit != null) {
                    pca2.Add(unit.EntryAnim());
                }
            }

            return sc;
        }

        protected AnimationBlock PassiveSkillAnim(
            BeforeBattleTriggeredPassiveSkill.BeforeBattleTriggeredPassiveSkillResponse passiveSkillResponse) {
            // Captains are passed with the self side first, alongside the response produced by
            // BeforeBattleTriggeredPassiveSkill.TriggerAll in BeginCore.
            return singletons.battleGUI.passiveSkill.PassiveSkillAnim(Singletons.players.AllCaptainsSelfFirst,
                passiveSkillResponse);
        }

        /// <summary>
        /// バトル開始時ボイスの再生を行うアニメーションを返します
        /// </summary>
        /// <returns>The begin voice animation.</returns>
        protected virtual AnimationBlock BeginVoiceAnim() {
            // Depends on TalkSearchResult from Init. Without BattleStart dialogue, one captain per
            // side is picked now and its voice is queued, self side first. Otherwise a single
            // dialogue is drawn only when the animation plays, weighted by each entry's ratio.
            var sc = new SequentialAnimationCollection();

            var dialogueDataList = TalkSearchResult.GetDialogueDataList(Situation.BattleStart);

            if (dialogueDataList.IsNullOrEmpty()) {
                var bsdescLeft = new Dictionary<Captain, float>();
                foreach (var captain in
                    Singletons.players.SelfPlayer.camp.GetAllCaptains()) {
                    // Every captain gets weight 1, so the draw is uniform; with three captains
                    // each one is picked with a chance of 1/3.
                    bsdescLeft.Add(captain, 1);
                }
                sc.Add(WeightedRandomDrawer<Captain>.Draw(bsdescLeft, UnityEngine.Random.Range).Unit.
                    PlayVoice(Situation.BattleStart, true));

                var bsdescRight = new Dictionary<Captain, float>();
                foreach (var captain in
                    Singletons.players.OpponentPlayer.camp.GetAllCaptains()) {
                    bsdescRight.Add(captain, 1);
                }
                sc.Add(WeightedRandomDrawer<Captain>.Draw(bsdescRight, UnityEngine.Random.Range).Unit.
                    PlayVoice(Situation.BattleStart, true));
            }
            else {
                var dialogueWeights = new Dictionary<DialogueData, float>();
                foreach (var d in dialogueDataList) {
                    dialogueWeights.Add(d, d.ratio);
                }
                // The weighted draw sits inside the callback, so a different dialogue can be
                // chosen each time this animation is played; the callback finishes the block when
                // the sound ends.
                sc.Add(callback => {
                    var dialogueData = WeightedRandomDrawer<DialogueData>.Draw(dialogueWeights, UnityEngine.Random.Range);
                    dialogueData.Sound.Play(callback);
                });
            }

            return sc;
        }

        #region - player & operation -

        /// <summary>
        /// Formation locations are taken as written for the left player and mirrored for the right
        /// one, so both sides can share one formation layout. Missing or dead captains are skipped,
        /// and all deployments run in parallel.
        /// </summary>
        protected AnimationBlock PlaceCaptainsForPlayer(Player player) {
            var pca = new ParallelAnimationCollection();

            var formation = player.camp.Formation;

            foreach (var fpair in formation.squares) {
                Square square;
                if (player == Singletons.players.LeftPlayer) {
                    square =
                        Field.GetNormalSquare(
                            fpair.Value);
                }
                else {
                    square =
                        Field.GetNormalSquare(
                            Field.MirrorLocation(fpair.
                                Value));
                }

                var captain =
                    player.camp.
                        GetCaptain(fpair.
                            Key);

                if (captain != null && !captain.IsDead) {
                    pca.Add(captain.Deploy(square));
                }
            }

            return pca;
        }

        #endregion

        /// <summary>
        /// 現在のターン数。
        /// </summary>
        public int TurnCount { get { return currentTurn != null ? currentTurn.turnCount : 0; } }

        /// <summary>
        /// The hash of the starting board is stored as previousHash so the first turn's operations
        /// can be checked against it; the turn counter starts at 0 and no turn begins if the game
        /// already ended.
        /// </summary>
        protected void BeginFirstTurn() {
            currentTurn.previousHash = CalculateHash();
            currentTurn.turnCount = 0;

            if (GameHasEnded) return;

            BeginTurn();
        }

        /// <summary>
        /// The new turn carries over only previousHash and the incremented count, so its operations
        /// and loop count start at their defaults; the first call after BeginFirstTurn moves the
        /// count from 0 to 1.
        /// </summary>
        protected void BeginTurnCore() {
            var newTurn = new OneTurn();
            newTurn.previousHash = currentTurn.previousHash;
            newTurn.turnCount = currentTurn.turnCount + 1;

            currentTurn = newTurn;

            if (Singletons.battleAnalyzer != null) {
                Singletons.battleAnalyzer.BeginTurn();
            }
        }

        protected virtual AnimationBlock BeginTurnAnim() {
            var sc = new SequentialAnimationCollection();

            // The count is captured now so the GUI shows this turn's number even if currentTurn is
            // replaced before the animation plays.
            int turnCount = TurnCount;

            sc.Add(() => {
                singletons.battleGUI.timeMeasure.SetTurnCount(turnCount);
                Singletons.battleGUI.turnCounter.Show();
                Singletons.battleGUI.turnCounter.SetTurnCount(turnCount);
            });
            sc.Add(Singletons.players.captainOrdering.Reset());

            return sc;
        }

        #region - player operation -

        public void RequestSelfOperationPrimeSkill(UnitColor color) {
            currentTurn.selfOperation.operations.Add(new PlayerOperation.OperationSkill(color));
        }

        public void RequestSelfOperationSwap(Square.SquareLoc selected, Square.SquareLoc target) {
            RequestSelfOperationSwap(new Unit.SwapMove(selected, target));
        }

        /// <summary>
        /// The list is created on the first swap of a move; each further swap is appended in order.
        /// </summary>
        public void RequestSelfOperationSwap(Unit.SwapMove move) {
            if (inProgressSelfMove == null) {
                inProgressSelfMove = new List<Unit.SwapMove>();
            }

            inProgressSelfMove.Add(move);
        }

        /// <summary>
        /// Does nothing if no swap was requested. Otherwise all buffered swaps become a single move
        /// operation and the buffer is cleared; the analyzer is told whether the last swap's target
        /// square now holds a captain unit.
        /// </summary>
        public void RequestFinishSelfOperationMove() {
            if (inProgressSelfMove != null) {
                var op = new PlayerOperation.OperationMove(inProgressSelfMove);
                currentTurn.selfOperation.operations.Add(op);

                inProgressSelfMove = null;

                if (Singletons.battleAnalyzer != null) {
                    Singletons.battleAnalyzer.RegisterOperationMove(Singletons.players.SelfPlayer, op,
                        Singletons.field.GetNormalSquare(op.swaps.Last().target).unit.IsCaptainUnit);
                }
            }
        }

        public virtual void RequestSelfOperation() { }

        #endregion

        /// <summary>
        /// Order matters: an ended game stops here, before the analyzer closes the turn. An
        /// undecided game continues while turnCount is below maxTurnCount; with a limit of 30, the
        /// callback after turn 30 goes to GameOverFromTurnCount.
        /// </summary>
        protected void PerformTurnCallback() {
            // ゲーム終了時は、ゲームオーバー演出をし
            // てからゲームオーバー処理をさせないとめんどくさいことになるのでここで
            // チェックして PerformGameOver の動きを中断させる。
            if (GameHasEnded) return;

            if (Singletons.battleAnalyzer != null) {
                Singletons.battleAnalyzer.FinishTurn();
            }

            if (gameOver == BattlePlayerStatus.Undefined) {
                if (currentTurn.turnCount < Singletons.battleParameters.maxTurnCount) {
                    BeginTurn();
                }
                else {
                    GameOverFromTurnCount();
                }
            }
            else {
                PerformNormalGameOver();
            }
        }

        /// <summary>
        /// The main loop reads and writes gameOver through the two lambdas, reports its loop count
        /// into the current turn, and checks GameHasEnded as the last argument. The hash is taken
        /// as soon as the loop returns, from the logical state, before the returned animation
        /// plays.
        /// </summary>
        protected AnimationBlock PerformTurnCore() {
            var ret = Singletons.mainLoop.RunMainLoop(() => gameOver,
                p => { gameOver = p; },
                out currentTurn.loopCount,
                () => GameHasEnded);

            currentTurn.previousHash = CalculateHash();

            return ret;
        }

        public void ResignSelf() {
            if (Singletons.battleAnalyzer != null) {
                Singletons.battleAnalyzer.RegisterResign();
            }

            ForceGameOver(BattleResultType.LoseByResign);
        }

        /// <summary>
        /// Returns whether the resignation was accepted; after the game ends it is refused and
        /// nothing is recorded.
        /// </summary>
        public bool ResignOpponent() {
            // ゲーム終了後はリザインを受け付けない
            if (GameHasEnded) {
                return false;
            }

            if (Singletons.battleAnalyzer != null) {
                Singletons.battleAnalyzer.RegisterResign();
            }

            ForceGameOver(BattleResultType.WinByResign);

            return true;
        }

        /// <summary>
        /// The side with more living captains wins; for example self 2 and opponent 1 gives
        /// WinByTurnCount, and equal counts give a draw.
        /// </summary>
        public void GameOverFromTurnCount() {
            int selfCaptainsAlive = Singletons.players.SelfPlayer.camp.CaptainsAliveCount;
            int opponentCaptainsAlive = Singletons.players.OpponentPlayer.camp.CaptainsAliveCount;

            if (selfCaptainsAlive == opponentCaptainsAlive) {
                ForceGameOver(BattleResultType.DrawByTurnCount);
            }
            else if (selfCaptainsAlive > opponentCaptainsAlive) {
                ForceGameOver(BattleResultType.WinByTurnCount);
            }
            else {
                ForceGameOver(BattleResultType.LoseByTurnCount);
            }
        }

        /// <summary>
        /// The result type is from the self player's point of view and is turned into a left or
        /// right outcome; for example WinByResign while self is on the right sets RightWin, and
        /// LoseByResign on the right sets LeftWin.
        /// </summary>
        public virtual void ForceGameOver(BattleResultType resultType) {
            if (BattleResult.Draw((int)resultType)) {
                gameOver = BattlePlayerStatus.Draw;
            }
            else if (BattleResult.Win((int)resultType) && Singletons.players.SelfIsLeft ||
                     BattleResult.Lose((int)resultType) && (!Singletons.players.SelfIsLeft)) {
                gameOver = BattlePlayerStatus.LeftWin;
            }
            else {
                gameOver = BattlePlayerStatus.RightWin;
            }

            PerformGameOver(resultType);
        }

        protected void PerformNormalGameOver() {
            PerformGameOver(GetNormalResultType(gameOver));
        }

        /// <summary>
        /// The reverse of the mapping in ForceGameOver: a left or right winner becomes Win or Lose
        /// depending on which side self is on.
        /// </summary>
        protected BattleResultType GetNormalResultType(BattlePlayerStatus status) {
            if (status == BattlePlayerStatus.Draw) {
                return BattleResultType.Draw;
            }

            if (status == BattlePlayerStatus.LeftWin && Singletons.players.SelfIsLeft ||
                status == BattlePlayerStatus.RightWin && (!Singletons.players.SelfIsLeft)) {
                return BattleResultType.Win;
            }

            return BattleResultType.Lose;
        }

        /// <summary>
        /// 負けそう になったかをチェックする。
        /// 自分側の隊長に 瀕死の 隊長がおらず、死亡隊長数が 自分が負ける ライン
        /// に 1 足りない数であるなら 演出を返す。
        /// </summary>
        /// <returns>The danger animation.</returns>
        public AnimationBlock CheckDanger() {
            // Counts dead and dying captains among self's captains only.
            int dyingCaptains = 0;
            int deadCaptains = 0;

            foreach (var captain in this.Singletons.players.SelfPlayer.camp.GetAllCaptains()) {
                if (captain.IsDead) {
                    deadCaptains++;
                }
                if (captain.IsDying) {
                    dyingCaptains++;
                }
            }

            // Danger fires only when no captain is dying and exactly one more death would reach
            // the losing line; with deadCaptainsForLose at 3, two dead and none dying plays the
            // warning.
            if (dyingCaptains == 0 && deadCaptains == this.Singletons.battleParameters.deadCaptainsForLose - 1) {
                return PlayDanger();
            }
            return AnimationBlock.EmptyAnimation;
        }

        /// <summary>
        /// 敗北寸前アナウンス演出。
        /// </summary>
        /// <returns>The danger animation.</returns>
        public AnimationBlock PlayDanger() {
            // The background music switches to the danger track first, and the block completes
            // when the GUI warning calls back.
            return new AnimationBlockLibrary.SingleAnimation(callback => {
                SoundManager.Instance.ChangeBattleBGMToDanger();
                Singletons.battleGUI.DangerWarning(callback);
            });
        }

        /// <summary>
        /// 実行しようとしている操作が正常な操作か確認する。
        /// </summary>
        /// <returns>正常な操作かどうか</returns>
        protected bool VerifyValidOperation(Player player, PlayerOperation operation) {
            // Each operation is checked in order, and the first broken rule returns false. A move
            // must only swap existing squares owned by the player that are direct neighbours. A
            // skill needs a living captain of that color whose skill is charged.
            if (testVerifyValidOperation) {
                return false; // 常に不正扱い
            }

            // A skipped turn carries nothing to check, so it is always accepted.
            if (operation.IsSkip) {
                return true;
            }

            // 「プレイヤーが操作できる範囲を超えた移動」をしていないか
            // チェック
            foreach (var op in operation.operations) {
                if (op is PlayerOperation.OperationMove) {
                    var opm = op as PlayerOperation.OperationMove;
                    foreach (var swap in opm.swaps) {
                        var selected =
                            Field.GetNormalSquare(swap.selected);
                        var target =
                            Field.GetNormalSquare(swap.target);

                        // 入れ替えマスの存在チェック
                        if (selected == null || target == null) {
                            return false;
                        }

                        // 一方でも自分のマスでなかったらアウト
                        if (selected.Owner != player ||
                            target.Owner != player) {
                            return false;
                        }

                        // 入れ替えマスが隣と入れ替えるようになっているか
                        if (selected.location.x != target.location.x ||
                            Mathf.Abs(selected.location.y -
                                      target.location.y) !=
                            1) {
                            // Reached when the squares are not vertical neighbours; they must then
                            // be horizontal neighbours. For example (2,3) with (2,4) passes, while
                            // (2,3) with (3,4) fails both tests.
                            if (selected.location.y != target.location.y ||
                                Mathf.Abs(selected.location.x -
                                          target.location.x) != 1) {
                                return false;
                            }
                        }
                    }
                }
                // スキルの発動チェック
                else if (op is PlayerOperation.OperationSkill) {
                    var color = (op as PlayerOperation.OperationSkill).color;
                    var captain = player.camp.GetCaptain(color);

                    // 死亡している
                    if (captain.IsDead) {
                        return false;
                    }

                    // チャージされてない
                    if (!captain.SkillCharged) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 過去の操作からハッシュを計算してチェックする。
        /// </summary>
        /// <returns></returns>
        protected bool VerifyPreviousOperationHash(int previousHash) {
            if (testVerifyPreviousOperationHash) {
                return false; // 常に不一致扱い
            }

            // Valid only if the sender computed its hash from the same board this side recorded at
            // the end of the previous turn.
            return currentTurn.previousHash == previousHash;
        }

        /// <summary>
        /// Three parts are combined: each normal square's unit color, position and captain flag;
        /// each column's front value for the left player; and each captain's id, health,
        /// experience, death and status effect count. Any OverflowException in the checked parts
        /// makes the result -1.
        /// </summary>
        public int CalculateHash() {
            int hash = 0;

            try {
                foreach (var square in Field.AllNormalSquares) {
                    // Colorをint型にして掛けてる。
                    int v1 = (int)square.unit.Color + 2;
                    int v2 = square.location.x; // 位置
                    int v3 = square.location.y;
                    // マス目ごとに初期値(ここでは隊長13, 兵1)を決めて
                    // これを足しています。
                    int v4 = square.unit.IsCaptainUnit ? 13 : 1; // 初期値
                    // Worked example: a soldier with color value 0 at x=1, y=3 gives v1=2, v4=1,
                    // so (1 + 8) << 4 = 144, XORed into the hash.
                    hash ^= checked((v2 + v1 * v1 * v1) << (v3 + v4));
                    //        ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^
                    //        ここでズラして格納する
                }

                for (int x = 0; x < Field.Width; ++x) {
                    int w = Field.ColFront(x, Singletons.players.LeftPlayer);
                    // For x=0 this XORs 9 shifted left by the column's front value; C# only uses
                    // the low five bits of an int shift count.
                    hash ^= (x + 9) * (x + 1) << unchecked(w);
                }

                long c2 = 0;
                foreach (var captain in Singletons.players.AllCaptains) {
                    // int.MinValue は怒られるんで。。
                    long k2 = pressLongToInt(captain.Id / ((long)captain.Color + 2L));
                    long v2 = captain.Health;
                    long v3 = pressLongToInt(captain.Exp);

                    // 戦闘中に滅びたやつを特別扱い
                    long v4 = captain.IsDead ? captain.BaseHealth : 0; // 消えたやつ
                    int k3 = captain.AffectedByStatusEffects.Count; // スキルエフェクト

                    // The shift is capped at 9 by k3 % 10, and the modulo keeps c2 below
                    // int.MaxValue after each captain. Example: health 100, alive, two effects
                    // gives 100 << 2 = 400 added.
                    c2 = checked(c2 + ((v2 + v4 * 5L) << (k3 % 10))) % int.MaxValue;
                    //                   ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^
                    //                   ここでズラして格納する

                    c2 ^= k2 ^ v3;
                }

                // マスのハッシュとキャラハッシュを ^ で混ぜる。
                hash = Convert.ToInt32((hash ^ c2) % int.MaxValue);
            }
            catch (OverflowException e) {
                // -1 marks a failed calculation and is returned instead of a partial hash.
                Debug.LogErrorFormat("hash calculation was overflow! : {0}", e.Message);
                return -1;
            }

            return hash;
        }

        /// <summary>
        /// IDを疑似ハッシュ化するために使います。
        /// </summary>
        private int pressLongToInt(long x) {
            // & binds tighter than ^, so this XORs the low 31 bits with the high 32 bits masked to
            // 31 bits, which always fits a non-negative int. For example 2^32 + 5 gives 5 ^ 1 = 4.
            return Convert.ToInt32(x & int.MaxValue ^ (x >> 32) & int.MaxValue);
        }
    }
}
