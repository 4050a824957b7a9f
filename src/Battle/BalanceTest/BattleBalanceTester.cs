/*
 * Runs automated AI-versus-AI battles between fixed captain line-ups and logs aggregate statistics
 * for balance checking. Start builds five line-ups, pairs each with every later one, and queues
 * one DoGame per pair. DoGame queues a fixed number of DoOneGame runs and collects each run's
 * BattleStatistic. DoOneGame instantiates a fresh Singletons and controller, builds the field,
 * calls InitGame, lets the controller play to the end, then destroys what it created. Work is
 * chained through SequentialAnimationCollection steps that continue through callbacks, and
 * BattleStatisticSummary turns each matchup's statistics into one text report of mean, standard
 * deviation, coefficient of variation and sample count per measure.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Belretec;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Battle;
using Belretec.Common.Enum;

namespace Belretec.Battle.BalanceTest {
  /// <summary>
  /// Scene component that drives the whole balance run from Start, using the prefab and scene
  /// references held in the fields below.
  /// </summary>
  public class BattleBalanceTester : MonoBehaviour {
    /// <summary>
    /// Instantiated afresh for every game. The summary also reads battleParameters from this prefab
    /// rather than from a game's instance.
    /// </summary>
    public Singletons singletonsPrefab;
    /// <summary>
    /// Instantiated once per game and destroyed when that game ends.
    /// </summary>
    public AiVAiController controllerPrefab;
    /// <summary>
    /// Scene objects shared by every game: each new Singletons instance is pointed at these same
    /// objects, so they outlive individual games.
    /// </summary>
    public BattleGUI battleGUI;
    public BattleLights battleLights;
    public CutinCamera cutinCamera;
    /// <summary>
    /// Assigned to each newly created field.
    /// </summary>
    public BattleTerrain terrain;
    /// <summary>
    /// When false, games run without replaying their animations, logs are squelched during play and
    /// the frame rate target is raised.
    /// </summary>
    public bool playAnimation;

    void Start() {
      // Animated runs use a 60 fps target; headless runs ask for 120 and set
      // FrameRateKeeper.forceSync.
      if (playAnimation) {
        Application.targetFrameRate = 60;
      } else {
        Application.targetFrameRate = 120;
        FrameRateKeeper.forceSync = true;
      }

      // Five fixed line-ups of five captains, one captain per listed colour; the numeric arguments
      // are passed to BattleCaptainInfo as they stand.
      var selfCaptainInfo1 = new List<BattleCaptainInfo>(new BattleCaptainInfo[] {
        new BattleCaptainInfo(101, UnitColor.Red, 0),
        new BattleCaptainInfo(141, UnitColor.Cyan, 0),
        new BattleCaptainInfo(91, UnitColor.Green, 0),
        new BattleCaptainInfo(22, UnitColor.Yellow, 0),
        new BattleCaptainInfo(111, UnitColor.Blue, 0),
      });

      var selfCaptainInfo2 = new List<BattleCaptainInfo>(new BattleCaptainInfo[] {
        new BattleCaptainInfo(211, UnitColor.Red, 0),
        new BattleCaptainInfo(81, UnitColor.Cyan, 0),
        new BattleCaptainInfo(42, UnitColor.Green, 0),
        new BattleCaptainInfo(121, UnitColor.Yellow, 0),
        new BattleCaptainInfo(491, UnitColor.Blue, 0),
      });

      var selfCaptainInfo3 = new List<BattleCaptainInfo>(new BattleCaptainInfo[] {
        new BattleCaptainInfo(211, UnitColor.Red, 0),
        new BattleCaptainInfo(151, UnitColor.Cyan, 0),
        new BattleCaptainInfo(271, UnitColor.Green, 0),
        new BattleCaptainInfo(121, UnitColor.Yellow, 0),
        new BattleCaptainInfo(32, UnitColor.Blue, 0),
      });

      var selfCaptainInfo4 = new List<BattleCaptainInfo>(new BattleCaptainInfo[] {
        new BattleCaptainInfo(161, UnitColor.Red, 0),
        new BattleCaptainInfo(12, UnitColor.Cyan, 0),
        new BattleCaptainInfo(181, UnitColor.Green, 0),
        new BattleCaptainInfo(221, UnitColor.Yellow, 0),
        new BattleCaptainInfo(241, UnitColor.Blue, 0),
      });

      var selfCaptainInfo5 = new List<BattleCaptainInfo>(new BattleCaptainInfo[] {
        new BattleCaptainInfo(52, UnitColor.Red, 0),
        new BattleCaptainInfo(141, UnitColor.Cyan, 0),
        new BattleCaptainInfo(281, UnitColor.Green, 0),
        new BattleCaptainInfo(201, UnitColor.Yellow, 0),
        new BattleCaptainInfo(111, UnitColor.Blue, 0),
      });

      // Both sides share this formation in every matchup.
      var selfFormation = GetFormation(1);

      // Holds one queued step per matchup; each step finishes when its DoGame invokes the
      // callback.
      var result = new AnimationBlockLibrary.SequentialAnimationCollection();

      // Maps each line-up to the label used in log titles; the list objects themselves are the
      // keys.
      var captainGroups = new Dictionary<List<BattleCaptainInfo>, string> {
        {selfCaptainInfo1, "Elizabeth"},
        {selfCaptainInfo2, "Togo"},
        {selfCaptainInfo3, "Napoleon"},
        {selfCaptainInfo4, "Augustus"},
        {selfCaptainInfo5, "Shikotei"},
      };

      // Visits each unordered pair once. With 5 groups, i=0 pairs with j=1..4, i=1 with j=2..4,
      // and so on: 4+3+2+1 = 10 matchups, each queued as one step of 100 games, with the first
      // group of a pair taking the self side.
      for (var i = 0; i < captainGroups.Count; i++) {
        for (var j = i + 1; j < captainGroups.Count; j++) {
          // These locals are declared inside the loop body, so each queued lambda captures its own
          // pair rather than the last one.
          var group1 = captainGroups.ElementAt(i);
          var group2 = captainGroups.ElementAt(j);
          result.Add(
            (callback) => DoGame(
              string.Format("{0} VS {1}", group1.Value, group2.Value),
              100,
              playAnimation,
              terrain,
              group1.Key, selfFormation,
              group2.Key, selfFormation,
              callback
            )
          );
        }
      }

      // The final marker line is logged once all queued matchups have called back.
      result.Execute(() => {
        Debug.Log("#BattleBalanceTesterSummary#Finished");
      });
    }

    /// <summary>
    /// Plays `times` games between the two line-ups one after another and feeds each game's
    /// statistic into a shared summary, then logs the summary under title and calls callback.
    /// Squelching is decided by the playAnimation field, while the parameter is passed on to
    /// DoOneGame to decide whether animations are replayed.
    /// </summary>
    public void DoGame(
      string title, int times, bool playAnimation,
      BattleTerrain terrain,
      List<BattleCaptainInfo> selfCaptainInfos, BattleFormation selfFormation,
      List<BattleCaptainInfo> opponentCaptainInfos, BattleFormation opponentFormation,
      System.Action callback
    ) {
      // One step per game, each ending only when its game has reported.
      var result = new AnimationBlockLibrary.SequentialAnimationCollection();
      // Silences logging while games run headless; logging is lifted only around the per-game and
      // summary log lines.
      if (!this.playAnimation) {
        Debug.SquelchLogs = true;
      }

      // Captured by every queued game, so statistics accumulate across all runs of this matchup.
      var summary = new BattleStatisticSummary();

      // run the experiment N times
      for (var t = 0; t < times; t++) {
        // Copy of t for the closure. A C# for-loop variable is a single variable shared by all
        // iterations, so without the copy every game would log the final value.
        var count = t;
        result.Add((cb) => {
          DoOneGame(playAnimation, terrain, selfCaptainInfos, selfFormation, opponentCaptainInfos, opponentFormation,
            (battleStatistic) => {
              summary.statistics.Add(battleStatistic);
              if (!this.playAnimation) {
                Debug.SquelchLogs = false;
              }
              Debug.Log(string.Format("#BattleBalanceTesterOneGame#Game {0} ended in {1} turns. {2}",
                count + 1, battleStatistic.turnCount, battleStatistic.result));
              if (!this.playAnimation) {
                Debug.SquelchLogs = true;
              }
              // Lets the sequence move on to the next game only after this game's statistic has
              // been recorded and logged.
              cb();
            });
        });
      }

      result.Execute(() => {
        if (!this.playAnimation) {
          Debug.SquelchLogs = false;
        }
        // Reads the battle parameters from the prefab, not from any instantiated Singletons, since
        // each game's instance has been destroyed by now.
        Debug.Log(summary.GetLog(title, singletonsPrefab.battleParameters));
        callback();
      });
    }

    /// <summary>
    /// Builds a fresh battle, runs it to completion through the AI controller, tears it down and
    /// passes the resulting BattleStatistic to gameOverCallback. Setup and play go through result;
    /// animation blocks returned along the way are collected in anim and replayed only when
    /// playAnimation is true.
    /// </summary>
    public void DoOneGame(
      bool playAnimation,
      BattleTerrain terrain,
      List<BattleCaptainInfo> selfCaptainInfos, BattleFormation selfFormation,
      List<BattleCaptainInfo> opponentCaptainInfos, BattleFormation opponentFormation,
      System.Action<BattleStatistic> gameOverCallback
    ) {
      var result = new AnimationBlockLibrary.SequentialAnimationCollection();
      var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
      // Declared outside the steps so later steps and the teardown see the instance created in the
      // first step. The order of steps is what makes these references non-null when they are used.
      Singletons singletons = null;
      result.Add(() => {
        singletons = Object.Instantiate<Singletons>(singletonsPrefab);
        singletons.battleGUI = battleGUI;
        singletons.battleLights = battleLights;
        singletons.cutInCamera = cutinCamera;

        // Fresh container for this game's units, destroyed at teardown.
        singletons.unitContainer = new GameObject("Units");
      });
      AiVAiController controller = null;
      result.Add(() => {
        controller = Object.Instantiate<AiVAiController>(controllerPrefab);
        singletons.controller = controller;
      });
      result.Add(() => {
        // GUI initialisation is itself queued into anim, so it runs only when the collected
        // animation is replayed; headless runs skip it.
        anim.Add(() => {
          singletons.battleGUI.Init(singletons);
          singletons.battleGUI.battleTimer.gameObject.SetActive(false);
          singletons.battleGUI.timeMeasure.gameObject.SetActive(true);
        });
      });
      result.Add((callback) => {
        // Field creation is a coroutine, so this step completes only when the created field calls
        // back.
        StartCoroutine(Field.CreateCR((f) => {
          singletons.field = f;
          singletons.field.terrain = terrain;

          callback();
        }));
      });

      result.Add((callback) => {
        // The self side is placed on the left and no seed is given, so every game uses an unseeded
        // random state.
        this.InitGame(singletons, selfCaptainInfos, selfFormation, opponentCaptainInfos, opponentFormation, true, null, (ab) => {
          anim.Add(ab);
          callback();
        });
      });

      BattleStatistic battleStatistic = null;
      result.Add((callback) => {
        // The controller reports the final statistic together with an animation block for the
        // battle; the step ends when it does.
        controller.Begin(
          (bs, ab) => {
            battleStatistic = bs;
            anim.Add(ab);
            callback();
          }
        );
      });

      result.Execute(() => {
        // Destroys what was created for this game before reporting, so the next game builds its
        // own objects.
        var executedCallback = (System.Action)(() => {
          Object.Destroy(singletons.unitContainer);
          Object.Destroy(singletons.field.gameObject);
          controller.selfBrain.DestroyCloneSceneGameObject();
          controller.opponentBrain.DestroyCloneSceneGameObject();
          Object.Destroy(controller.gameObject);
          Object.Destroy(singletons.gameObject);

          // battleStatistic is the value stored by the controller's Begin callback.
          gameOverCallback.SafeCall(battleStatistic);
        });

        // With animation, teardown waits until the collected blocks have played; otherwise it runs
        // at once.
        if (playAnimation) {
          anim.Execute(executedCallback);
        } else {
          executedCallback();
        }
      });
    }

    /// <summary>
    /// Seeds the random source, then initialises both players, the field, the controller, the
    /// soldier pool and the introduction in that order, collecting each returned animation block in
    /// anim. That collection is handed to executionCallback once all steps are done. Later steps
    /// depend on earlier ones: the field needs the side chosen during player initialisation, and
    /// the introduction reads the player infos built in the second step.
    /// </summary>
    void InitGame(Singletons singletons, IEnumerable<BattleCaptainInfo> selfCaptainInfos, BattleFormation selfFormation, IEnumerable<BattleCaptainInfo> opponentCaptainInfos, BattleFormation opponentFormation, bool playerIsLeft, int? randomSeed, System.Action<AnimationBlockLibrary.AnimationBlock> executionCallback) {
      var result = new AnimationBlockLibrary.SequentialAnimationCollection();
      var anim = new AnimationBlockLibrary.SequentialAnimationCollection();

      result.Add(() => {
        // A given seed makes the random sequence repeatable; null falls back to the argument-less
        // Init.
        if (randomSeed != null) {
          singletons.random.Init((int) randomSeed);
        } else {
          singletons.random.Init();
        }
      });

      Player.PlayerInitInfo selfPlayerInfo = null;
      Player.PlayerInitInfo opponentPlayerInfo = null;
      result.Add((callback) => {
        selfPlayerInfo = new Player.PlayerInitInfo("Left", null, singletons.battleGUI.selfGUI, selfCaptainInfos, selfFormation);
        opponentPlayerInfo = new Player.PlayerInitInfo("Right", null, singletons.battleGUI.opponentGui, opponentCaptainInfos, opponentFormation);
        // The opponent is initialised only inside the self player's callback, so the two are set
        // up strictly in that order.
        singletons.players.InitSelfPlayer(singletons, selfPlayerInfo, ab => {
          anim.Add(ab);
          singletons.players.InitOpponentPlayerAndFinish(playerIsLeft, opponentPlayerInfo, ab2 => {
            anim.Add(ab2);
            callback();
          });
        });
      });

      result.Add((callback) => {
        // The field's side is derived from the side the self player ended up on.
        singletons.field.Init(singletons, !singletons.players.SelfIsLeft, ab => {
          anim.Add(ab);

          // Ownerships are read now, at initialisation; the queued redraw uses this snapshot when
          // the animation plays.
          var cso = singletons.field.GetCurrentSquareOwnerships();
          anim.Add(() => {
            singletons.field.FieldWallsRedraw(cso);
          });
          callback();
        });
      });

      result.Add(() => {
        anim.Add(singletons.controller.Init(singletons));
      });

      result.Add(() => {
        // Pool size equals the number of squares on the field.
        anim.Add(singletons.unitSpawner.PoolSoldiers(singletons.field.AllSquares.Count, singletons));
      });

      result.Add(() => {
        anim.Add(
          singletons.battleGUI.introduction.Init(selfPlayerInfo.captainInfos, opponentPlayerInfo.captainInfos, selfPlayerInfo.playerName, opponentPlayerInfo.playerName, selfPlayerInfo.rate, opponentPlayerInfo.rate)
        );
      });

      // anim is passed on unplayed; the caller decides whether to execute it.
      result.Execute(() => {
        executionCallback(anim);
      });
    }

    /// <summary>
    /// Resolves a stage's field through its optional stage group. If the stage is found and has a
    /// group, that group's fieldId is used. A missing stage or group falls back to the first stored
    /// field, and First throws if the storage holds none.
    /// </summary>
    BattleFieldData GetBattleFieldData(long stageId) {
      var fieldIdOpt = StageStorage.Instance.GetDataById(stageId).FlatMap(stage =>
        stage.StageGroupOpt.Map(groupData => groupData.fieldId)
        );
      if (fieldIdOpt.IsDefined) {
        return BattleFieldStorage.Instance.GetDataByFieldId(fieldIdOpt.Value);
      } else {
        return BattleFieldStorage.Instance.GetAll().First();
      }
    }

    /// <summary>
    /// Builds a formation that maps every UnitColor except None to the default position stored for
    /// formationId. Position data is indexed by each colour's integer value, so it must have an
    /// entry at every such index.
    /// </summary>
    BattleFormation GetFormation(long formationId) {
      var positionData = FormationPositionStorage.Instance.GetDefaultPositions(formationId);
      var formation = new Dictionary<UnitColor, Square.SquareLoc>();
      foreach (UnitColor color in System.Enum.GetValues(typeof(UnitColor))) {
        if (color == UnitColor.None) continue;
        var pos = positionData[(int) color];
        formation.Add(color, new Square.SquareLoc(pos.x, pos.y));
      }
      return BattleFormation.Create(formation);
    }

    /// <summary>
    /// Collects one BattleStatistic per game and renders them as a text report. Where
    /// FillToSameCount is used, lists grow by one entry per call and absent keys are padded with
    /// the default value, so a distance that never occurred in a game counts as zero for that game.
    /// </summary>
    class BattleStatisticSummary {
      public List<BattleStatistic> statistics = new List<BattleStatistic>();

      /// <summary>
      /// Walks all statistics once to build per-captain, per-player and per-distance sample lists.
      /// It then formats the rules, the card data and, for each measure, mean, standard deviation,
      /// coefficient of variation and count.
      /// </summary>
      public string GetLog(string title, BattleParameters battleParameters) {
        var captainKeys = new List<BattleStatistic.CaptainKey>();
        var playerKeys = new List<BattleStatistic.PlayerKey>();

        var resultCounts = new Dictionary<BattlePlayerStatus, int>();

        // Combo counts grouped by colour count; printed under the combos heading.
        var turnCounts = new SortedDictionary<int, List<int>>();
        // Per colorsAlive entry, how many records had each colours-alive value; printed under the
        // turn counts heading.
        var colorsAlive = new SortedDictionary<int, List<int>>();

        var comboCounts = new Dictionary<BattleStatistic.PlayerKey, List<int>>();
        var pushCounts = new Dictionary<BattleStatistic.PlayerKey, List<int>>();


        // Per captain, keyed by the attacker's distance from the front.
        var attackCounts = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();
        var captainsStruckPerAttackCounts = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();
        var soldiersStruckPerAttackCounts = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();
        var captainsStruckCounts = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();
        var soldiersStruckCounts = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();
        // One bool per deck appearance, true if that captain died; the mean of these is the death
        // rate.
        var deathChance = new Dictionary<BattleStatistic.CaptainKey, List<bool>>();
        var deathTurn = new Dictionary<BattleStatistic.CaptainKey, List<int>>();

        // Shared across all captains, keyed by the struck target's distance.
        var captainsStruckAtCounts = new SortedDictionary<int, List<int>>();
        var soldiersStruckAtCounts = new SortedDictionary<int, List<int>>();
        var chargeAttemptsPerTurn = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();
        var skillActivationsPerTurn = new Dictionary<BattleStatistic.CaptainKey, SortedDictionary<int, List<int>>>();

        foreach (var battleStatistic in statistics) {
          // match
          if (!resultCounts.TryGetValue(battleStatistic.result, out var v)) {
            v = 0;
          }
          // Tally of results, where TryGetValue leaves v at zero for a first sighting.
          resultCounts[battleStatistic.result] = v + 1;

          // turn count
          foreach (var count in battleStatistic.comboCounts) {
            if (!turnCounts.TryGetValue(count.colorCount, out var inner)) {
              inner = new List<int>();
              turnCounts.Add(count.colorCount, inner);
            }
            inner.Add(count.comboCount);
          }

          // colors alive count
          foreach (var pair in battleStatistic.colorsAlive) {
            var counts = new Dictionary<int, int>();
            foreach (var obj in pair.Value) {
              counts.TryGetValue(obj.colorsAlive, out var v2);
              counts[obj.colorsAlive] = v2 + 1;
            }
            // Called once per colorsAlive entry, so each entry adds one sample per key; keys
            // missing from this entry get zero.
            FillToSameCount(colorsAlive, counts);
          }

          // skill activation count
          foreach (var pair in battleStatistic.attacks) {
            // Canonical key, so the same captain from different games lands in the same
            // dictionaries.
            var captainKey = GetCaptainKey(pair.Key, captainKeys);
            if (!attackCounts.TryGetValue(captainKey, out var inner)) {
              inner = new SortedDictionary<int, List<int>>();
              attackCounts.Add(captainKey, inner);
            }
            if (!captainsStruckPerAttackCounts.TryGetValue(captainKey, out var inner2)) {
              inner2 = new SortedDictionary<int, List<int>>();
              captainsStruckPerAttackCounts.Add(captainKey, inner2);
            }
            if (!soldiersStruckPerAttackCounts.TryGetValue(captainKey, out var inner3)) {
              inner3 = new SortedDictionary<int, List<int>>();
              soldiersStruckPerAttackCounts.Add(captainKey, inner3);
            }
            if (!captainsStruckCounts.TryGetValue(captainKey, out var inner4)) {
              inner4 = new SortedDictionary<int, List<int>>();
              captainsStruckCounts.Add(captainKey, inner4);
            }
            if (!soldiersStruckCounts.TryGetValue(captainKey, out var inner5)) {
              inner5 = new SortedDictionary<int, List<int>>();
              soldiersStruckCounts.Add(captainKey, inner5);
            }
            // Per-captain totals for this game only; after the loop each becomes one sample per
            // distance.
            var attackCountsPerAttackerDistance = new Dictionary<int, int>();
            var captainsStruckPerAttackerDistance = new Dictionary<int, int>();
            var soldiersStruckPerAttackerDistance = new Dictionary<int, int>();
            var captainsStruckAtDistances = new Dictionary<int, int>();
            var soldiersStruckAtDistances = new Dictionary<int, int>();
            // Example: two attacks from distance 0 striking 1 and 2 captains give an attack count
            // of 2 and 3 captains struck at distance 0, while the per-attack lists receive 1 and 2
            // as separate samples.
            foreach (var oneAttack in pair.Value) {
              attackCountsPerAttackerDistance.TryGetValue(oneAttack.attackerDistanceFromFront, out var v4);
              attackCountsPerAttackerDistance[oneAttack.attackerDistanceFromFront] = v4 + 1;
              captainsStruckPerAttackerDistance.TryGetValue(oneAttack.attackerDistanceFromFront, out var v5);
              captainsStruckPerAttackerDistance[oneAttack.attackerDistanceFromFront] = v5 + oneAttack.StruckCaptainsCount;
              soldiersStruckPerAttackerDistance.TryGetValue(oneAttack.attackerDistanceFromFront, out var v6);
              soldiersStruckPerAttackerDistance[oneAttack.attackerDistanceFromFront] = v6 + oneAttack.StruckSoldiersCount;
              if (!captainsStruckPerAttackCounts[captainKey].TryGetValue(oneAttack.attackerDistanceFromFront, out var v7)) {
                v7 = new List<int>();
                captainsStruckPerAttackCounts[captainKey].Add(oneAttack.attackerDistanceFromFront, v7);
              }
              v7.Add(oneAttack.StruckCaptainsCount);
              if (!soldiersStruckPerAttackCounts[captainKey].TryGetValue(oneAttack.attackerDistanceFromFront, out var v8)) {
                v8 = new List<int>();
                soldiersStruckPerAttackCounts[captainKey].Add(oneAttack.attackerDistanceFromFront, v8);
              }
              v8.Add(oneAttack.StruckSoldiersCount);
              foreach (var dist in oneAttack.struckCaptainsDistances) {
                captainsStruckAtDistances.TryGetValue(dist, out var v9);
                captainsStruckAtDistances[dist] = v9 + 1;
              }
              foreach (var dist in oneAttack.struckSoldiersDistances) {
                soldiersStruckAtDistances.TryGetValue(dist, out var v10);
                soldiersStruckAtDistances[dist] = v10 + 1;
              }
            }
            // Whole-game totals go through FillToSameCount, so a distance this captain did not
            // attack from in this game records 0. The per-attack lists grow only when an attack
            // occurs.
            FillToSameCount(attackCounts[captainKey], attackCountsPerAttackerDistance);
            FillToSameCount(captainsStruckCounts[captainKey], captainsStruckPerAttackerDistance);
            FillToSameCount(soldiersStruckCounts[captainKey], soldiersStruckPerAttackerDistance);
            // Target-distance counts are merged once per captain entry, so each captain with
            // attacks in a game adds its own sample.
            FillToSameCount(captainsStruckAtCounts, captainsStruckAtDistances);
            FillToSameCount(soldiersStruckAtCounts, soldiersStruckAtDistances);
          }

          // death chance and turn
          foreach (var pair in battleStatistic.decks) {
            // Every captain in a deck adds one sample, whether or not it attacked.
            foreach (var captainKeyReceived in pair.Value) {
              var captainKey = GetCaptainKey(captainKeyReceived, captainKeys);
              if (!deathChance.TryGetValue(captainKey, out var inner)) {
                inner = new List<bool>();
                deathChance.Add(captainKey, inner);
              }
              // The lookup uses the received key because captainDeaths belongs to this game's
              // statistic; the stored value is the turn of death.
              if (battleStatistic.captainDeaths.ContainsKey(captainKeyReceived)) {
                inner.Add(true);
                if (!deathTurn.TryGetValue(captainKey, out var inner2)) {
                  inner2 = new List<int>();
                  deathTurn.Add(captainKey, inner2);
                }
                inner2.Add(battleStatistic.captainDeaths[captainKeyReceived]);
              } else {
                inner.Add(false);
              }
            }
          }

          // pushes
          var leftPushes = new Dictionary<BattleStatistic.PlayerKey, int>();
          // Pushes are counted by enumerating each value, one per element.
          foreach (var pair in battleStatistic.pushes) {
            var playerKey = GetPlayerKey(pair.Key, playerKeys);
            var pushCount = 0;
            foreach (var push in pair.Value) {
              pushCount++;
            }
            leftPushes.Add(playerKey, pushCount);
          }
          // Players absent from a game's pushes record 0 for that game.
          FillToSameCount(pushCounts, leftPushes);

          // charge attempts
          foreach (var pair in battleStatistic.chargeAttempts) {
            var captainKey = GetCaptainKey(pair.Key, captainKeys);

            int turnCount;
            // A captain's active span ends at its death turn if it died, otherwise at the game's
            // last turn.
            if (battleStatistic.captainDeaths.ContainsKey(pair.Key)) {
              turnCount = battleStatistic.captainDeaths[pair.Key];
            } else {
              turnCount = battleStatistic.turnCount;
            }

            if (!chargeAttemptsPerTurn.TryGetValue(captainKey, out var inner)) {
              inner = new SortedDictionary<int, List<int>>();
              chargeAttemptsPerTurn.Add(captainKey, inner);
            }

            var chargesPerTurn = new Dictionary<int, int>();
            // Turns 1..turnCount start at zero, so idle turns count as samples. For example,
            // turnCount 3 with attempts of amounts 1 and 2 on turn 2 gives {1:0, 2:3, 3:0}. A turn
            // outside that range still gets its own key.
            for (var i = 1; i <= turnCount; ++i) chargesPerTurn[i] = 0;
            foreach (var chargeAttempt in pair.Value) {
              chargesPerTurn.TryGetValue(chargeAttempt.turn, out var v2);
              chargesPerTurn[chargeAttempt.turn] = v2 + chargeAttempt.amount;
            }
            foreach (var element in chargesPerTurn) {
              if (!inner.TryGetValue(element.Key, out var inner2)) {
                inner2 = new List<int>();
                inner.Add(element.Key, inner2);
              }
              inner2.Add(element.Value);
            }
          }

          // skill activations
          foreach (var pair in battleStatistic.skillActivations) {
            var captainKey = GetCaptainKey(pair.Key, captainKeys);

            // Same span rule as for charge attempts; here each activation counts 1, whatever its
            // content.
            int turnCount;
            if (battleStatistic.captainDeaths.ContainsKey(pair.Key)) {
              turnCount = battleStatistic.captainDeaths[pair.Key];
            } else {
              turnCount = battleStatistic.turnCount;
            }

            if (!skillActivationsPerTurn.TryGetValue(captainKey, out var inner)) {
              inner = new SortedDictionary<int, List<int>>();
              skillActivationsPerTurn.Add(captainKey, inner);
            }

            var skillActivationsThisTurn = new Dictionary<int, int>();
            for (var i = 1; i <= turnCount; ++i) skillActivationsThisTurn[i] = 0;
            foreach (var skillActivation in pair.Value) {
              skillActivationsThisTurn.TryGetValue(skillActivation.turn, out var v2);
              skillActivationsThisTurn[skillActivation.turn] = v2 + 1;
            }
            foreach (var element in skillActivationsThisTurn) {
              if (!inner.TryGetValue(element.Key, out var inner2)) {
                inner2 = new List<int>();
                inner.Add(element.Key, inner2);
              }
              inner2.Add(element.Value);
            }
          }
        }

        var sb = new StringBuilder();
        sb.AppendFormat("#BattleBalanceTesterSummary#{0}\n", title);

        // Writes the combo parameters used in these games; the ordering factor is stored per cent
        // and divided by 100.
        sb.AppendFormat(@"Rules:
	Combo ordering factor: {1}
	Combo count damage bonus: {2}%
	Combo overflow damage bonus: {3}%
", title, battleParameters.comboOrderingFactorPerCent / 100, battleParameters.comboCountDamageBonusPercent, battleParameters.comboOverflowDamageBonusPercent);

        sb.AppendFormat(@"Cards:
", title);
        foreach (var captainKey in captainKeys) {
          // Card figures are shown at the level derived from the captain's experience. The skill
          // handler is loaded from Resources by its path to get its cost and explanation.
          var experience = ExperienceStorage.Instance.GetLevel(captainKey.exp);
          var skill = Resources.Load<SkillHandler>(captainKey.cardData.MainSkillData.Value.HandlerPath);
          // The bracket shows the weapon's damage range as attack times SpreadMin and SpreadMax,
          // rounded: attack 100 with 0.8 and 1.2 gives [80-120].
          sb.AppendFormat(@"	{0}: HP: {1} ATK: {2} [{3}-{4}] SPD: {5}
		Skill: Cost: {6} {7}
		Passive: {8}
",
            captainKey.cardData.file,
            captainKey.cardData.GetHP(experience),
            captainKey.cardData.GetAttack(experience),
            Mathf.RoundToInt(captainKey.cardData.GetAttack(experience) * (captainKey.cardData.WeaponData.Value.SpreadMin(experience))),
            Mathf.RoundToInt(captainKey.cardData.GetAttack(experience) * (captainKey.cardData.WeaponData.Value.SpreadMax)),
            captainKey.cardData.GetSpeed(experience),
            skill.Cost,
            skill.GetExplanation(experience),
            captainKey.cardData.PassiveSkillData.Value.explanation);
        }

        // Outcomes that never occurred read as 0, because TryGetValue yields the default.
        resultCounts.TryGetValue(BattlePlayerStatus.LeftWin, out var resultLeftWinCount);
        resultCounts.TryGetValue(BattlePlayerStatus.RightWin, out var resultRightWinCount);
        resultCounts.TryGetValue(BattlePlayerStatus.Draw, out var resultDrawCount);
        sb.AppendFormat(@"Games: {0} Left: {1} Right: {2} Draw: {3}
", statistics.Count, resultLeftWinCount, resultRightWinCount, resultDrawCount);
        // Average throws on an empty sequence, so this line needs at least one recorded game.
        sb.AppendFormat(@"Turns: {0}
", AverageAndVariation(statistics, arg => arg.turnCount));
        sb.AppendFormat(@"Turn counts by colors alive:
", title);
        foreach (var pair in colorsAlive) {
          sb.AppendFormat(@"	{0}: {1}
", pair.Key, AverageAndVariation(pair.Value));
        }
        sb.AppendFormat(@"Combos by colors alive count:
", title);
        foreach (var pair in turnCounts) {
          sb.AppendFormat(@"	{0}: {1}
", pair.Key, AverageAndVariation(pair.Value));
        }
        sb.AppendFormat(@"Pushes per battle:
", title);
        foreach (var pair in pushCounts) {
          sb.AppendFormat(@"	{0}: {1}
", pair.Key.playerName, AverageAndVariation(pair.Value));
        }
        sb.AppendFormat(@"Death chance:
", title);
        foreach (var pair in deathChance) {
          // Bools become 1 or 0, so the average is the fraction of appearances that ended in
          // death: 30 deaths in 100 appearances print A 0.30.
          sb.AppendFormat(@"	{0}: {1}
", pair.Key.cardData.file, AverageAndVariation(pair.Value, arg => System.Convert.ToSingle(arg)));
        }
        sb.AppendFormat(@"Death turn, if died:
", title);
        foreach (var pair in deathTurn) {
          sb.AppendFormat(@"	{0}: {1}
", pair.Key.cardData.file, AverageAndVariation(pair.Value));
        }
        // The per-captain blocks below list distances in ascending order, because the inner
        // dictionaries are sorted.
        sb.AppendFormat(@"Attacks per battle, by attacker distance from front:
", title);
        foreach (var pair in attackCounts) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }
        sb.AppendFormat(@"Captains struck per attack, by attacker distance from front:
", title);
        foreach (var pair in captainsStruckPerAttackCounts) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }
        sb.AppendFormat(@"Captains struck per battle, by attacker distance from front:
", title);
        foreach (var pair in captainsStruckCounts) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }
        sb.AppendFormat(@"Soldiers struck per attack, by attacker distance from front:
", title);
        foreach (var pair in soldiersStruckPerAttackCounts) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }
        sb.AppendFormat(@"Soldiers struck per battle, by attacker distance from front:
", title);
        foreach (var pair in soldiersStruckCounts) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }
        sb.AppendFormat(@"Captains struck per battle, by target distance from front:
", title);
        foreach (var element in captainsStruckAtCounts) {
          sb.AppendFormat(@"	{0}: {1}
", element.Key, AverageAndVariation(element.Value));
        }
        sb.AppendFormat(@"Soldiers struck per battle, by target distance from front:
", title);
        foreach (var element in soldiersStruckAtCounts) {
          sb.AppendFormat(@"	{0}: {1}
", element.Key, AverageAndVariation(element.Value));
        }
        sb.AppendFormat(@"Charge attempts per turn:
", title);
        foreach (var pair in chargeAttemptsPerTurn) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }
        sb.AppendFormat(@"Skill activations per turn:
", title);
        foreach (var pair in skillActivationsPerTurn) {
          sb.AppendFormat(@"	{0}:
", pair.Key.cardData.file);
          foreach (var pair2 in pair.Value) {
            sb.AppendFormat(@"		{0}: {1}
", pair2.Key, AverageAndVariation(pair2.Value));
          }
        }

        return sb.ToString();
      }

      /// <summary>
      /// Returns the stored key with the same id and exp. When none matches, it creates one from
      /// the received card data and exp and stores it. This way every dictionary receives one
      /// shared instance per captain and experience.
      /// </summary>
      static BattleStatistic.CaptainKey GetCaptainKey(BattleStatistic.CaptainKey receivedKey, List<BattleStatistic.CaptainKey> keys) {
        var key = keys.Find(obj => obj.id == receivedKey.id && obj.exp == receivedKey.exp);
        if (key == null) {
          key = new BattleStatistic.CaptainKey(receivedKey.cardData, receivedKey.exp);
          keys.Add(key);
        }
        return key;
      }

      /// <summary>
      /// Same canonicalisation for players, matched by name alone.
      /// </summary>
      static BattleStatistic.PlayerKey GetPlayerKey(BattleStatistic.PlayerKey receivedKey, List<BattleStatistic.PlayerKey> keys) {
        var key = keys.Find(obj => obj.playerName == receivedKey.playerName);
        if (key == null) {
          key = new BattleStatistic.PlayerKey(receivedKey.playerName);
          keys.Add(key);
        }
        return key;
      }

      /// <summary>
      /// Appends one value per key to target for this round. Existing keys get the subject's value
      /// or defaultValue. Keys new to target get a list padded with defaultValue to the same
      /// length, followed by the value. Example with int: target {A:[1,2], B:[3,4]} and subject
      /// {A:5, C:7} give A:[1,2,5], B:[3,4,0], C:[0,0,7].
      /// </summary>
      void FillToSameCount<TKey, TValue>(IDictionary<TKey, List<TValue>> target, IDictionary<TKey, TValue> subject, TValue defaultValue = default(TValue)) {
        var count = -1;
        foreach (var pair in target) {
          if (subject.TryGetValue(pair.Key, out var v)) {
            pair.Value.Add(v);
          } else {
            pair.Value.Add(defaultValue);
          }
          // Only the first list sets count, on the premise that all lists are equal in length,
          // which repeated calls on the same target keep.
          if (count == -1) {
            count = pair.Value.Count;
          }
        }
        // Empty target: new keys start with just their value and no padding.
        if (count == -1) {
          count = 1;
        }

          foreach (var pair in subject) {
          if (target.ContainsKey(pair.Key)) continue;

          var newList = new List<TValue>();
          target.Add(pair.Key, newList);
          for (var i = 0; i < count - 1; ++i) {
            newList.Add(defaultValue);
          }
          newList.Add(pair.Value);
        }
      }

      /// <summary>
      /// Formats the mean (A), the standard deviation (SD), the coefficient of variation (CV = SD /
      /// mean) and the element count (C), enumerating the source several times. A zero mean makes
      /// CV a float division by zero, printed as NaN or infinity.
      /// </summary>
      StringBuilder AverageAndVariation<TSource>(IEnumerable<TSource> source, System.Func<TSource, float> selector) {
        var sb = new StringBuilder();

        var mean = source.Average(selector);
        var sd = source.StandardDeviation(selector);
        var cv = sd / mean;
        sb.AppendFormat("[A {0:0.00}, SD {1:0.00}, CV {2:0.00}, C {3:0}]", mean, sd, cv, source.Count());

        return sb;
      }

      /// <summary>
      /// These overloads let float and int lists be passed without a selector.
      /// </summary>
      StringBuilder AverageAndVariation(IEnumerable<float> source) {
        return AverageAndVariation(source, arg => arg);
      }

      StringBuilder AverageAndVariation(IEnumerable<int> source) {
        return AverageAndVariation(source, arg => arg);
      }
    }
  }
}
