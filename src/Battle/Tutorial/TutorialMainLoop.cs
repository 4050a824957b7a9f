/*
 * Specializes the battle main loop for the tutorial, where a script runner injects scripted steps
 * into the battle flow. Attack, chain and killed-unit removal are each bracketed by Before and
 * After script blocks. Push steps are skipped entirely unless the controller allows push effects.
 * While scripts remain, respawned soldiers take colors listed by the tutorial script instead of
 * the base recoloring. Push amounts come from a shared per-column dictionary that script-built
 * animation blocks fill, clear or bypass when they are played.
 */
namespace Belretec.Battle.Tutorial{
	using UnityEngine;
	using System.Collections.Generic;

using Belretec.Common.Enum;

public class TutorialMainLoop : MainLoop {
    /// <summary>
    /// The as cast yields null when the shared controller is another type, which CommandRunner
    /// checks for.
    /// </summary>
    public TutorialController Controller => Singletons.controller as TutorialController;

    /// <summary>
    /// Logs and returns null rather than throwing; the overrides below dereference the result
    /// without checking.
    /// </summary>
    public TutorialCommandRunner CommandRunner {
        get {
            if (Controller == null) {
                Debug.LogError("controller is not TutorialController");
                return null;
            }
            return Controller.tutorialCommandRunner;
        }
    }


    /// <summary>
    /// Once every script has ended, base recoloring applies. Before that, each respawned unit is
    /// matched to a scripted color by its rank in its column, and the consumed colors are then
    /// removed from the script's lists.
    /// </summary>
    protected override void RecolorRespawnUnit(Dictionary<Unit, AnimationBlockLibrary.AnimationBlock> colorAnimPerUnit, ICollection<Unit> freshReinforcements) {
        if (CommandRunner.IsAllScriptEnded) {
            base.RecolorRespawnUnit(colorAnimPerUnit, freshReinforcements);
            return;
        }

        // Each list is indexed by column and holds that side's respawn rows, ordered so that index
        // 0 is the row that takes the first listed color.
        var selfRespawnPositionY = GetSortedRespawnPositionY(freshReinforcements, Singletons.players.SelfPlayer);
        var opponentRespawnPositionY = GetSortedRespawnPositionY(freshReinforcements, Singletons.players.SelfPlayer.OtherPlayer);

        var selfRespawnColors = Controller.tutorialScript.GetSelfRespawnSoldierColors();
        var opponentRespawnColors = Controller.tutorialScript.GetOpponentRespawnSoldierColors();

        foreach (Unit unit in freshReinforcements) {
            UnitColor color = GetOverwritingColor(unit, selfRespawnPositionY, opponentRespawnPositionY, selfRespawnColors, opponentRespawnColors);
            Soldier soldier = unit as Soldier;
            // With no scripted color, a unit whose same-color captain is dead is given a random
            // color so it does not keep a dead captain's color.
            if (color == UnitColor.None && unit.Owner.camp.GetCaptain(unit.Color).IsDead) {
                unit.SetRandomColor();
                color = unit.Color;
            }

            AnimationBlockLibrary.AnimationBlock animation;
            if (color != UnitColor.None) {
                unit.Color = color;
                animation = new AnimationBlockLibrary.SingleAnimation(() => {
                    soldier.UpdateVisibleColor(color);
                    soldier.ChangeMaterialColor(true);
                });
            }
            else {
                animation = AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
            }

            // Dictionary.Add throws if the caller already put this unit in the map.
            colorAnimPerUnit.Add(unit, animation);
        }

        /* リスポーンしない可能性のある色情報は残し、
         * リスポーンしたことが確定している色情報を削除する */

        for (int x = 0; x < selfRespawnColors.Count; x++) {
            // Drops one color from the front of column x for each unit respawned there, stopping
            // early if the list runs out. For example, two respawns and three colors leave one
            // color for a later respawn.
            for (int y = selfRespawnPositionY[x].Count - 1; y >= 0; y--) {
                if (selfRespawnColors[x].Count <= 0) {
                    break;
                }
                selfRespawnColors[x].RemoveAt(0);
            }
        }

        for (int x = 0; x < opponentRespawnColors.Count; x++) {
            for (int y = opponentRespawnPositionY[x].Count - 1; y >= 0; y--) {
                if (opponentRespawnColors[x].Count <= 0) {
                    break;
                }
                opponentRespawnColors[x].RemoveAt(0);
            }
        }
    }

    List<List<int>> GetSortedRespawnPositionY(ICollection<Unit> respawnUnits, Player owner) {
        var sortedArrayUnitY = new List<List<int>>();

        // The column count is fixed at six, so a square x outside 0..5 throws on indexing.
        for (int x = 0; x < 6; x++) {
            sortedArrayUnitY.Add(new List<int>());
        }

        foreach (Unit respawn in respawnUnits) {
            // Filters by the square's owner, not the unit's owner.
            if (respawn.Square.Owner != owner) { continue; }
            sortedArrayUnitY[respawn.Square.location.x].Add(respawn.Square.location.y);
        }

        foreach (List<int> column in sortedArrayUnitY) {
            /* 手前の色から順番にならんでいるはずなので
             * 3, 2, 1, 0 の順になるようソートする
             * （Nullは配列の最終要素にある） */
            if (Singletons.players.SelfPlayer == owner) {
                // Self rows sort descending and opponent rows ascending. For example, self
                // respawns at rows 1 and 3 give [3, 1].
                column.Sort((x, y) => { return y - x; });
            }
            else{
                column.Sort();
            }
        }

        return sortedArrayUnitY;
    }


    UnitColor GetOverwritingColor(Unit unit, List<List<int>> selfRespawnPositionY, List<List<int>> opponentRespawnPositionY, List<List<UnitColor>> selfRespawnColors, List<List<UnitColor>> opponentRespawnColors) {
        List<List<int>> respawnPositionY;
        List<List<UnitColor>> respawnColors;

        if (unit.Owner == Singletons.players.SelfPlayer) {
            respawnPositionY = selfRespawnPositionY;
            respawnColors = selfRespawnColors;
        }
        else {
            respawnPositionY = opponentRespawnPositionY;
            respawnColors = opponentRespawnColors;
        }

        Square.SquareLoc loc = unit.Square.location;


        int respawnIndex = -1;
        if (respawnPositionY[loc.x] != null) {
            respawnIndex = respawnPositionY[loc.x].FindIndex((int a) => a == loc.y);
        }

        // The unit's row was not collected for this side's column, so no scripted color can be
        // chosen.
        if (respawnIndex < 0) {
            Debug.LogError("unexpected location " + loc);
            return UnitColor.None;
        }

        /* 置き換えの指示がないのでNoneを返却 */
        if (respawnIndex >= respawnColors[loc.x].Count) {
            return UnitColor.None;
        }

        // With rows [3, 1] and colors [Red], the unit at row 3 gets Red. The unit at row 1 has
        // index 1, which is past the list, so it gets None from the check above.
        return respawnColors[loc.x][respawnIndex];
    }

    protected override AnimationBlockLibrary.AnimationBlock AttackAnim(CaptainUnit captainUnit) {
        // Script blocks are placed before and after the base attack animation in the same
        // sequence. Chain and RemoveKilledUnits below follow the same pattern.
        var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.BeforeAttack));
        sequence.Add(base.AttackAnim(captainUnit));
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.AfterAttack));
        return sequence;
    }

    protected override AnimationBlockLibrary.AnimationBlock Chain(ref bool chainHappened, ref int loopCount) {
        var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.BeforeChain));
        sequence.Add(base.Chain(ref chainHappened, ref loopCount));
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.AfterChain));
        return sequence;
    }

    protected override AnimationBlockLibrary.AnimationBlock RemoveKilledUnits(ref bool removeKilledUnitsHappened) {
        var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.BeforeRemoveKilledUnits));
        sequence.Add(base.RemoveKilledUnits(ref removeKilledUnitsHappened));
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.AfterRemoveKilledUnits));
        return sequence;
    }


    bool AllowedPushAnim => Controller.IsAllowedPushEffect();

    protected override AnimationBlockLibrary.AnimationBlock BeginPushPowerCount() {
        if (!AllowedPushAnim) {
            return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
        }
        return base.BeginPushPowerCount();
    }

    protected override AnimationBlockLibrary.AnimationBlock FrontLinePush(ref bool frontLinePushHappened) {
        var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();

        // Returns an empty sequence and leaves frontLinePushHappened untouched, so no push is
        // reported.
        if (!AllowedPushAnim) {
            return sequence;
        }

        // Consecutive BeforePush commands are all queued. The loop ends only when RunScript moves
        // CurrentCommandType off BeforePush.
        while (CommandRunner.CurrentCommandType == TutorialCommand.CommandType.BeforePush) {
            sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.BeforePush));
        }
        sequence.Add(base.FrontLinePush(ref frontLinePushHappened));
        sequence.Add(CommandRunner.RunScript(TutorialCommand.CommandType.AfterPush));

        // Resets the scripted per-column counts after each push so they do not carry into the next
        // one.
        sequence.Add(ClearPushCount());
        return sequence;
    }

    /// <summary>
    /// Starts in controlled mode, so scripted counts decide pushes until StartNormalPush runs.
    /// </summary>
    bool isControlledPush = true;
    Dictionary<int, int> pushCount = new Dictionary<int, int>();

    /// <summary>
    /// In controlled mode the desired amounts are ignored, and every column 0..5 is filled with 0
    /// when missing.
    /// </summary>
    protected override Dictionary<int, int> PickColumnsToPush(int leftDesiredAmount, int rightDesiredAmount) {
        if (!isControlledPush) {
            return base.PickColumnsToPush(leftDesiredAmount, rightDesiredAmount);
        }

        for (int i = 0; i < 6; i++) {
            if (!pushCount.ContainsKey(i)) {
                pushCount.Add(i, 0);
            }
        }
        // Returns the field itself, so later AddPushCount or ClearPushCount blocks change this
        // same dictionary.
        return pushCount;
    }

    public AnimationBlockLibrary.AnimationBlock AddPushCount(int column, int leftPushCount) {
        // Nothing changes until the block plays. It then re-enables controlled mode and adds to
        // the column; for example, 1 plus 2 gives 3 for column 3.
        return new AnimationBlockLibrary.SingleAnimation(()=> {
            isControlledPush = true;
            if (pushCount.ContainsKey(column)) {
                pushCount[column] += leftPushCount;
            }
            else {
                pushCount.Add(column, leftPushCount);
            }
        });
    }

    public AnimationBlockLibrary.AnimationBlock ClearPushCount() {
        return new AnimationBlockLibrary.SingleAnimation(() => {
            pushCount.Clear();
        });
    }

    /// <summary>
    /// Switches PickColumnsToPush to base selection when played, until StopNormalPush or
    /// AddPushCount plays.
    /// </summary>
    public AnimationBlockLibrary.AnimationBlock StartNormalPush() {
        return new AnimationBlockLibrary.SingleAnimation(() => {
            isControlledPush = false;
        });
    }

    public AnimationBlockLibrary.AnimationBlock StopNormalPush() {
        return new AnimationBlockLibrary.SingleAnimation(() => {
            isControlledPush = true;
        });
    }
}
}
