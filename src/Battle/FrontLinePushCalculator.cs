/*
 * Enumerates every way a push on the front line can be shared between the two players and gives
 * each one an inverse cost. GetPossiblePushes tries every assignment of columns to the left or
 * right player. For each side it spreads the desired purchase count over that side's columns
 * within the field's per-column limits, and it lowers counts in the caller's dictionary until at
 * least one assignment works for both. The resulting OnePush maps hold left pushes as positive and
 * right pushes as negative. GetPossiblePushesWithInverseCosts rates each push by comparing the
 * unevenness of the column fronts before and after it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Lib = Belretec.Common.Storage;
using System.Text;

namespace Belretec.Battle {
  /// <summary>
  /// Calculator object for the pushes that can be applied to a <see cref="FrontLine"/>.
  /// 
  /// Every column of the field is assigned to one of the two players, and each player spreads the desired number of purchases over their columns,
  /// limited by the possible push amount of each column.
  /// If no combination is possible, the desired number of purchases of the most restricted player is lowered until one is.
  /// 
  /// Each resulting push is rated by how much it changes the unevenness of the column fronts, and that rating is turned into an inverse cost.
  /// </summary>
  public static class FrontLinePushCalculator {
    private const float CostPowerBase = 1.7f;


    /* Top level methods. */


    public static Dictionary<OnePush, int> GetPossiblePushesWithInverseCosts(Singletons singletons, ref Dictionary<Player, int> desiredNumberOfPurchases) {
      // desiredNumberOfPurchases may come back lowered, because FilterValidColumnSplits writes
      // into the same dictionary; the column fronts are read once and shared by every rating.
      var possiblePushes = GetPossiblePushes(singletons, ref desiredNumberOfPurchases);
      var colFronts = GetColFronts(singletons);
      var possiblePushesWithCosts = new Dictionary<OnePush, int>();
      foreach (var onePush in possiblePushes) {
        possiblePushesWithCosts.Add(onePush, CalculateInverseCosts(onePush, colFronts));
      }

      return possiblePushesWithCosts;
    }


    /// <summary>
    /// Rating is the sum, over columns, of the gap to the left neighbour, with both edge columns
    /// measured against the average instead. The score is new minus old, so a negative rating means
    /// a smoother front. Example with fronts 150,250,150 (average 183): old = 33+100+100+33 = 266.
    /// A push of +1 on column 0 gives 250,250,150 (average 216): new = 34+0+100+66 = 200, so the
    /// rating is -66.
    /// </summary>
    private static int CalculateInverseCosts(OnePush onePush, Dictionary<int, int> colFronts) {
      var oldColFronts = colFronts;
      // A copy, so the shared colFronts passed in by the caller stay untouched for the next push.
      var newColFronts = new Dictionary<int, int>(oldColFronts);
      // Apply changes to newColFronts
      foreach (var kvp in onePush.dict) {
        // Push amounts are scaled by 100 to match the scale of GetColFronts.
        newColFronts[kvp.Key] += kvp.Value * 100;
      }
      // Calculate average of both
      var oldVariance = CalculateFrontLineAverage(oldColFronts);
      var newVariance = CalculateFrontLineAverage(newColFronts);
      // Calculate gain
      var oldVarRating = 0;
      var newVarRating = 0;
      foreach (var kvp in oldColFronts) {
        var col = kvp.Key;
        var colMinus = col - 1;
        if (oldColFronts.ContainsKey(colMinus)) {
          oldVarRating += Mathf.Abs(oldColFronts[colMinus] - oldColFronts[col]);
          newVarRating += Mathf.Abs(newColFronts[colMinus] - newColFronts[col]);
        } else {
          oldVarRating += Mathf.Abs(oldVariance - oldColFronts[col]);
          newVarRating += Mathf.Abs(newVariance - newColFronts[col]);
        }
        var colPlus = col + 1;
        // The last column is also compared with the average, so each edge column adds one
        // average-based term.
        if (!oldColFronts.ContainsKey(colPlus)) {
          oldVarRating += Mathf.Abs(oldVariance - oldColFronts[col]);
          newVarRating += Mathf.Abs(newVariance - newColFronts[col]);
        }
      }
      var rating = newVarRating - oldVarRating;

      var inverseCost = Lib.FrontLinePushStorage.Instance.GetInverseCost(rating);
      return inverseCost;
    }


    /// <summary>
    /// Builds every ColumnSplit, with 2^Width of them for two players. For each split and player it
    /// precomputes the PowerSplits for every total from 0 up to the desired count. Filtering may
    /// lower the desired counts. It then merges one PowerSplit per player, taken at the final
    /// count, into a OnePush. The players' columns are disjoint, so the merged keys never collide
    /// and every column gets an entry.
    /// </summary>
    public static ICollection<OnePush> GetPossiblePushes(Singletons singletons, ref Dictionary<Player, int> desiredNumberOfPurchases) {
      var players = new List<Player>();
      players.Add(singletons.players.LeftPlayer);
      players.Add(singletons.players.RightPlayer);

      // false means the player's amounts stay positive (left), true means they are negated
      // (right).
      var sign = new Dictionary<Player, bool>();
      sign.Add(singletons.players.LeftPlayer, false);
      sign.Add(singletons.players.RightPlayer, true);

      var columns = new List<int>();
      for (int i = 0; i < singletons.field.Width; i++) {
        columns.Add(i);
      }

      // Calculate possible pushes
      var possiblePushes = new Dictionary<Player, Dictionary<int, int>>();
      foreach (var player in players) {
        var possiblePushSet = new Dictionary<int, int>();
        possiblePushes.Add(player, possiblePushSet);
        foreach (var column in columns) {
          possiblePushSet.Add(column, singletons.field.GetPossiblePushAmount(column, player));
        }
      }

      // All relevant darn numbers
      var colSplit = new Dictionary<ColumnSplit, Dictionary<Player, Dictionary<int, ICollection<PowerSplit>>>>();
      foreach (var split in GetAllColumnSplits(columns, players)) {
        var splitPowers = new Dictionary<Player, Dictionary<int, ICollection<PowerSplit>>>();
        colSplit.Add(split, splitPowers);
        foreach (var player in players) {
          splitPowers.Add(player, GetAllPowerSplitsForColumns(
            split.dict[player], 
            desiredNumberOfPurchases[player], 
            possiblePushes[player]));
        }
      }
      var validColSplits = FilterValidColumnSplits(colSplit, desiredNumberOfPurchases);

      // Finally generating the thing
      var result = new List<OnePush>();
      foreach (var split in validColSplits) {
        var powers = colSplit[split];

        var playerToPossiblePowerSplits = new Dictionary<Player, IEnumerable<PowerSplit>>();
        foreach (var kvp in powers) {
          var reallyPossiblePowerSplits = new List<PowerSplit>();
          playerToPossiblePowerSplits.Add(kvp.Key, reallyPossiblePowerSplits);
          // Indexed with the possibly lowered count; the key exists because every total from 0 to
          // the original count was stored.
          foreach (var powerSplit in kvp.Value[desiredNumberOfPurchases[kvp.Key]]) {
            reallyPossiblePowerSplits.Add(powerSplit);
          }
        }
        // Cartesian product: each left PowerSplit is paired with each right PowerSplit of this
        // split.
        foreach (var toBecomePush in CombineSets(playerToPossiblePowerSplits)) {
          var push = new OnePush();
          result.Add(push);
          foreach (var kvp in toBecomePush) {
            foreach (var kvp2 in kvp.Value.dict) {
              if (!sign[kvp.Key]) {
                push.dict[kvp2.Key] = kvp2.Value;
              } else {
                push.dict[kvp2.Key] = -1 * kvp2.Value;
              }
            }
          }
        }
      }
      return result;
    } // end GetPossiblePushes


    /// <summary>
    /// Keeps only the splits where every player has at least one PowerSplit at their current
    /// desired count. If the intersection is empty, the player with the fewest workable splits is
    /// lowered by one, or all such players on a tie, never below 0, and the check repeats on the
    /// same precomputed data.
    /// </summary>
    private static ICollection<ColumnSplit> FilterValidColumnSplits(Dictionary<ColumnSplit, Dictionary<Player, Dictionary<int, ICollection<PowerSplit>>>> splits, Dictionary<Player, int> desiredNumberOfPurchases) {
      HashSet<ColumnSplit> result = null;

      // First, remove all invalid column splits
      while (result == null) {
        var resultPerPlayer = new Dictionary<Player, HashSet<ColumnSplit>>();
        foreach (var splitKvp in splits) {
          foreach (var powersKvp in splitKvp.Value) {
            HashSet<ColumnSplit> resultForPlayer;
            if (!resultPerPlayer.TryGetValue(powersKvp.Key, out resultForPlayer)) {
              resultForPlayer = new HashSet<ColumnSplit>();
              resultPerPlayer.Add(powersKvp.Key, resultForPlayer);
            }
            // A player given no columns has empty lists at every total, zero included, so a split
            // that hands all columns to one side never qualifies.
            if (powersKvp.Value[desiredNumberOfPurchases[powersKvp.Key]].Count != 0) {
              resultForPlayer.Add(splitKvp.Key);
            }
          }
        }
        foreach (var kvp in resultPerPlayer) {
          if (result == null) {
            result = new HashSet<ColumnSplit>(kvp.Value);
          } else {
            result.IntersectWith(kvp.Value);
          }
        }
        // Check if there are any valid column splits
        if (result.Count == 0) {
          // Reset to null so the while loop runs again with the lowered counts.
          result = null;
          var minimallyRestrictedPlayers = new List<Player>();
          var smallestRestriction = int.MaxValue;
          foreach (var kvp in resultPerPlayer) {
            if (kvp.Value.Count == smallestRestriction) {
              minimallyRestrictedPlayers.Add(kvp.Key);
            }
            if (kvp.Value.Count < smallestRestriction) {
              smallestRestriction = kvp.Value.Count;
              minimallyRestrictedPlayers.Clear();
              minimallyRestrictedPlayers.Add(kvp.Key);
            }
          }
          foreach (var player in minimallyRestrictedPlayers) {
            desiredNumberOfPurchases[player] = Mathf.Max(0, desiredNumberOfPurchases[player] - 1);
          }
        }
      }

      return result;
    } // end FilterValidColumnSplits


    /// <summary>
    /// Position i in each generated series names the owner of columns[i], giving
    /// players.Count^columns.Count splits.
    /// </summary>
    private static ICollection<ColumnSplit> GetAllColumnSplits(List<int> columns, IEnumerable<Player> players) {
      var result = new List<ColumnSplit>();
      foreach (var playerSeries in GenerateSeries(players, columns.Count)) {
        var columnSplit = new ColumnSplit(players);
        result.Add(columnSplit);
        for (int i = 0; i < playerSeries.Count; i++) {
          columnSplit.dict[playerSeries[i]].Add(columns[i]);
        }
      }

      return result;
    } // end GetAllColumnSplits


    /// <summary>
    /// Result keys run from 0 to desiredNumberOfPurchases. Example: columns [0,2] with limits {0:1,
    /// 2:0} give total 0 → {0:0, 2:0}, total 1 → {0:1, 2:0}, and an empty list for total 2.
    /// </summary>
    private static Dictionary<int, ICollection<PowerSplit>> GetAllPowerSplitsForColumns(List<int> columns, int desiredNumberOfPurchases, Dictionary<int, int> maxPurchasesPerColumn) {
      var result = new Dictionary<int, ICollection<PowerSplit>>();

      for (int desiredPurchases = 0; desiredPurchases <= desiredNumberOfPurchases; desiredPurchases++) {
        var sumPowerSplits = new List<PowerSplit>();
        // The list is registered before the skip below, so every total keeps a key even when it
        // has no entries.
        result.Add(desiredPurchases, sumPowerSplits);
        if (desiredPurchases != 0 && result[desiredPurchases - 1].Count == 0) {
          // Heuristic speed-up
          // If (sum - 1) has no solutions, ignore sum
          // (Note: this heuristic could fail if somebody changed the game-rules)
          continue;
        }
        foreach (var powerSum in GenerateSumSeries(desiredPurchases, columns.Count)) {
          var columnPowerSplit = new PowerSplit();
          for (int i = 0; i < columns.Count; i++) {
            columnPowerSplit.dict[columns[i]] = powerSum[i];
          }
          if (IsValidPowerSplit(columnPowerSplit, maxPurchasesPerColumn)) {
            sumPowerSplits.Add(columnPowerSplit);
          }
        }
      }

      return result;
    } // end GetAllPowerSplitsForColumns


    /// <summary>
    /// A split is rejected as soon as any column exceeds its per-column maximum.
    /// </summary>
    private static bool IsValidPowerSplit(PowerSplit powerSplit, Dictionary<int, int> maxPurchasesPerColumn) {
      var valid = true;
      // Check validity
      foreach (var kvp in powerSplit.dict) {
        if (kvp.Value > maxPurchasesPerColumn[kvp.Key]) {
          valid = false;
          break;
        }
      }
      return valid;
    } // end IsValidPowerSplit





    /// <summary>
    /// Returns every sequence of the given length over the values, with the last position varying
    /// fastest; a length below 1 gives an empty list.
    /// </summary>
    private static List<List<T>> GenerateSeries<T>(IEnumerable<T> possibleValues, int length) {
      var result = new List<List<T>>();

      if (length < 1) {
        return result;
      }
      if (length == 1) {
        foreach (var possibleValue in possibleValues) {
          var actualValue = new List<T>();
          actualValue.Add(possibleValue);
          result.Add(actualValue);
        }
        return result;
      }

      var otherSide = GenerateSeries(possibleValues, length - 1);
      foreach (var list in otherSide) {
        foreach (var possibleValue in possibleValues) {
          var concatSide = new List<T>(list);
          concatSide.Add(possibleValue);
          result.Add(concatSide);
        }
      }

      return result;
    } // end GenerateSeries


    /// <summary>
    /// Lists every way to write sum as length non-negative parts. For example, sum 2 and length 2
    /// give [2,0], [1,1], [0,2]. A length below 1 gives nothing at all, not even an empty series.
    /// </summary>
    private static List<List<int>> GenerateSumSeries(int sum, int length) {
      var result = new List<List<int>>();

      if (length < 1) {
        return result;
      }
      if (length == 1) {
        result.Add(new List<int>() { sum });
        return result;
      }

      for (int i = 0; i <= sum; i++) {
        var otherSideSumSeries = GenerateSumSeries(sum - i, length - 1);
        foreach (var list in otherSideSumSeries) {
          var concatSide = new List<int>(list);
          concatSide.Add(i);
          result.Add(concatSide);
        }
      }

      return result;
    } // end GenerateSumSeries


    /// <summary>
    /// Builds the product one key at a time: the accumulator starts empty and each key multiplies
    /// it by that key's set.
    /// </summary>
    private static List<Dictionary<TKey, TSet>> CombineSets<TKey, TSet>(Dictionary<TKey, IEnumerable<TSet>> sets) {
      var sequence = new List<Dictionary<TKey, TSet>>();
      foreach (var key in sets.Keys) {
        sequence = CombineSetsCore(sets, key, sequence);
      }
      return sequence;
    } // end CombineSets


    private static List<Dictionary<TKey, TSet>> CombineSetsCore<TKey, TSet>(Dictionary<TKey, IEnumerable<TSet>> sets, TKey key, List<Dictionary<TKey, TSet>> accumulator) {
      var result = new List<Dictionary<TKey, TSet>>();
      // On an empty accumulator, each element of the set starts a new single-entry combination.
      if (accumulator.Count == 0) {
        foreach (var var in sets[key]) {
          var single = new Dictionary<TKey, TSet>();
          single.Add(key, var);
          result.Add(single);
        }
      } else {
        foreach (var multiple in accumulator)
        {
          foreach (var var in sets[key])
          {
            // Copied so that the combinations sharing a prefix stay independent.
            var addedSet = new Dictionary<TKey, TSet>(multiple);
            addedSet.Add(key, var);
            result.Add(addedSet);
          }
        }
      }
      return result;
    } // end CombineSetsCore





    /* Minor main methods. */


    public static Dictionary<int, int> GetColFronts(Singletons singletons) {
      // Fronts are taken from the left player's side, scaled by 100 and offset by 50, so integer
      // arithmetic in the rating keeps two decimal places of a cell.
      var colFronts = new Dictionary<int, int>();

      for (int i = 0; i < singletons.field.Width; i++) {
        colFronts.Add(i, singletons.field.ColFront(i, singletons.players.LeftPlayer) * 100 + 50);
      }

      return colFronts;
    }


    /// <summary>
    /// The integer division truncates, so 550 over three columns gives 183; an empty dictionary
    /// throws DivideByZeroException.
    /// </summary>
    public static int CalculateFrontLineAverage(Dictionary<int, int> colFronts) {
      int sum = 0;
      int count = 0;
      foreach (var kvp in colFronts) {
        sum += kvp.Value;
        count++;
      }
      return sum / count;
    }





    /* Inner classes */


    public class OnePush {
      /// <summary>
      /// Column to signed push amount: positive for the left player, negative for the right, and
      /// zero where a player buys nothing.
      /// </summary>
      public Dictionary<int, int> dict;

      public OnePush() {
        dict = new Dictionary<int, int>();
      }

      public override string ToString() {
        var sb = new StringBuilder();
        foreach (var kvp in dict) {
          sb.AppendFormat("[{0}: {1}] ", kvp.Key, kvp.Value);
          sb.AppendLine();
        }
        return sb.ToString();
      }
    }


    private class ColumnSplit {
      /// <summary>
      /// Player to the columns assigned to that player; the constructor adds an empty list for each
      /// player.
      /// </summary>
      public Dictionary<Player, List<int>> dict;

      public ColumnSplit(IEnumerable<Player> players) {
        dict = new Dictionary<Player, List<int>>();
        foreach (var player in players) {
          dict.Add(player, new List<int>());
        }
      }

      public override string ToString() {
        var sb = new StringBuilder();
        foreach (var kvp in dict) {
          sb.AppendFormat("{0}: ", kvp.Key.gameObject.name);
          foreach (var int1 in kvp.Value) {
            sb.AppendFormat("{0} ", int1);
          }
          sb.AppendLine();
        }
        return sb.ToString();
      }
    }


    private class PowerSplit {
      /// <summary>
      /// Column to the non-negative number of purchases one player makes there, always within that
      /// column's limit once accepted.
      /// </summary>
      public Dictionary<int, int> dict;

      public PowerSplit() {
        dict = new Dictionary<int, int>();
      }

      public override string ToString() {
        var sb = new StringBuilder();
        foreach (var kvp in dict) {
          sb.AppendFormat("[{0}: {1}] ", kvp.Key, kvp.Value);
          sb.AppendLine();
        }
        return sb.ToString();
      }
    }

  } // end class FrontLinePushCalculator
} // end namespace Belretec.Battle
