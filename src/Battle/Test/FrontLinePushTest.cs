/*
 * Exhaustive run of the front line push calculator. Start initializes the field logically, then
 * builds every front line shape (one value from 1 to 5 per column) and every pair of desired push
 * amounts (0 to 7 for left and right). For each combination it assigns square owners and logs
 * every possible push with its inverse cost. Every 100 combinations it logs progress and yields a
 * frame. DebugSplit and DebugOutput are logging helpers for one case.
 */
using System;
using Belretec.Common;
using Belretec.Common.Storage;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace Belretec.Battle.Test
{
    public class FrontLinePushTest : MonoBehaviour
    {
        [SerializeField] private Singletons singletons;

        public Singletons Singletons
        {
            get { return singletons; }
        }

        private Field Field
        {
            get { return Singletons.field; }
        }
        
        private IEnumerator Start()
        {
            Field.InitLogical(Singletons);
           
            // 5^Width shapes; with a width of 4 that is 625, each tested against 8 × 8 = 64 amount
            // pairs.
            var frontLineSets = GenerateSeries(new List<int>() { 1, 2, 3, 4, 5 }, Field.Width);
            var desiredAmountSets = GenerateSeries(new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7 }, 2);

            int count = 0;
            foreach (var frontLineSet in frontLineSets)
            {
                foreach (var desiredAmountSet in desiredAmountSets)
                {
                    count++;
                    // Yielding null waits one frame at count 100, 200 and so on, so long runs
                    // don't block the editor.
                    if (count % 100 == 0)
                    {
                        Debug.Log("#test# Done with " + count);
                        yield return null;
                    }
                    
                    // Setup field
                    foreach (var sq in Field.AllNormalSquares)
                    {
                        // A square goes to the right player when its y is above its column's front
                        // line value, otherwise to the left. With value 2 in column 0, squares
                        // (0,0) to (0,2) go left and (0,3) onward go right.
                        sq.Owner = (sq.location.y > frontLineSet[sq.location.x]) ? Singletons.players.RightPlayer : Singletons.players.LeftPlayer;
                    }
                    
                    // Setup pushes
                    var desiredPushAmounts = new Dictionary<Player, int>()
                    {
                        { Singletons.players.LeftPlayer, desiredAmountSet[0] },
                        { Singletons.players.RightPlayer, desiredAmountSet[1] },
                    };

                    // Calculate all push possibilities
                    var costs = FrontLinePushCalculator.GetPossiblePushesWithInverseCosts(Singletons, ref desiredPushAmounts);
                    // The amounts dictionary was passed by ref, so the calculator may replace it;
                    // each result pair is logged with the #test# tag.
                    foreach (var p in costs)
                    {

                        Debug.Log(string.Format("#test#{0}\n{1}", p.Key.ToString(), p.Value.ToString()));
                    }
                }
            }
            Debug.Log("#test# Done!");
        }

        private void DebugSplit(Dictionary<Player, List<int>> split, Dictionary<Player, int> desiredPushAmounts)
        {
            Debug.Log("#test# Left: " + desiredPushAmounts[Singletons.players.LeftPlayer] + " Columns: " + ListExtensions.Stringify(split[Singletons.players.LeftPlayer]));
            Debug.Log("#test# Right: " + desiredPushAmounts[Singletons.players.RightPlayer] + " Columns: " + ListExtensions.Stringify(split[Singletons.players.RightPlayer]));
        }

        private void DebugOutput(List<int> frontLineSet, Dictionary<Player, int> desiredPushAmounts)
        {
            string str = "#test# frontLineSet: ";
            foreach (int i in frontLineSet)
            {
                str += (i + " ");
            }
            Debug.Log(str);
            string str2 = "#test# desiredPushAmounts: ";
            foreach (KeyValuePair<Player, int> kvp in desiredPushAmounts)
            {
                str2 += (kvp.Value + " ");
            }
            Debug.Log(str2);
        }
        
        /// <summary>
        /// Generates all possible sequences of variable length with possibleValues
        /// </summary>
        private static List<List<T>> GenerateSeries<T>(IEnumerable<T> possibleValues, int length)
        {
            // length must be at least 1, since the recursion stops only there. The result has
            // count^length lists; values {0,1} with length 2 give [0,0], [0,1], [1,0], [1,1].
            var series = new List<List<T>>();

            if (length == 1)
            {
                foreach (var i in possibleValues)
                {
                    var list = new List<T>();
                    list.Add(i);
                    series.Add(list);
                }
            }
            else
            {
                var shorterSeries = GenerateSeries(possibleValues, length - 1);

                foreach (var serie in shorterSeries)
                {
                    foreach (var i in possibleValues)
                    {
                        // Copies the shorter series so each appended value gets its own list.
                        var list = new List<T>(serie);
                        list.Add(i);
                        series.Add(list);
                    }
                }
            }
            return series;
        }
    }
}
