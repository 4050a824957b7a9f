/*
 * Replaces the battle's action order with one read from the tutorial script for the turn last
 * passed to SetCurrentTurn. Captains from baseOrdering are grouped by side and keyed by color.
 * Each scripted (color, isSelf) pair is then mapped to a captain, falling back to the base
 * ordering when the script gives no order for that turn.
 */
using System.Linq;
using Belretec.Common.Enum;

namespace Belretec.Battle.Tutorial
{
    /// <summary>
    /// チュートリアルバトル時の行動順設定用クラス
    /// </summary>
    public class TutorialCaptainOrdering : CaptainOrdering
    {
        /// <summary>
        /// Stays 0 until SetCurrentTurn is called.
        /// </summary>
        private int currentTurn;

        public TutorialController Controller { get { return Singletons.controller as TutorialController; } }
        public TutorialScript Script { get { return Controller.tutorialScript; } }

        public void SetCurrentTurn(int turn)
        {
            currentTurn = turn;
        }

        /// <summary>
        /// チュートリアル用の行動順を返します
        /// </summary>
        public override System.Collections.Generic.IList<Captain> GetCurrentOrdering()
        {
            // ToDictionary throws ArgumentException if two captains on the same side share a
            // Color.
            var selfCaptains = baseOrdering
                .Where(kv => kv.Key.Owner.IsSelf)
                .ToDictionary(kv => kv.Key.Color, kv => kv.Key);
            var opponentCaptains = baseOrdering
                .Where(kv => !kv.Key.Owner.IsSelf)
                .ToDictionary(kv => kv.Key.Color, kv => kv.Key);

            // 現在のターンの行動順にソートして返す    
            var order = Script.GetOrderOfColorAndIsSelf(currentTurn);
            if (order.IsEmpty)
            {
                return base.GetCurrentOrdering();
            }
            var orderInChara = new System.Collections.Generic.List<Captain>();
            // Pairs with no matching captain are skipped, and repeated pairs add the same captain
            // again. Example: script (A, self), (B, opponent), (A, opponent) with an opponent
            // holding only A gives [self A, opponent A].
            foreach (var info in order.Value)
            {
                if (info.Item2 == true)
                {
                    if (selfCaptains.ContainsKey(info.Item1))
                    {
                        orderInChara.Add(selfCaptains[info.Item1]);
                    }
                }
                else
                {
                    if (opponentCaptains.ContainsKey(info.Item1))
                    {
                        orderInChara.Add(opponentCaptains[info.Item1]);
                    }
                }
            }

            return orderInChara;
        }
    }
}
