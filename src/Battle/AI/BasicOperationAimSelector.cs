/*
 * Turns the own side's captain aims into a lazily produced sequence of operation aims.
 * CalcSelectingParameters gives each alive own captain a base score and a decay rate. SelectColor
 * then keeps picking the color with the highest score, and that score falls each time the color is
 * picked. SelectOperationAims turns each pick into a Move the first time a color comes up, and
 * into an Attack or FireSkill after that. SelectOperationAims sets Brain before SelectColor reads
 * it, so SelectColor must not run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class BasicOperationAimSelector : BasicAIBrain.IOperationAimSelector
    {
        public BasicAIBrain Brain { get; private set; }

        public void Init(BasicAIBrain brain)
        {
        }

        /// <summary>
        /// The first pick of a color yields two aims in a row: a Move, then a FireSkill or Attack.
        /// Later picks yield only the FireSkill or Attack. FireSkill goes at most once to each
        /// color that had isUnleashSkill, because that color is removed from the list when it
        /// fires; other listed colors can still fire later.
        /// </summary>
        public IEnumerable<BasicAIBrain.OperationAim> SelectOperationAims(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, BasicAIBrain.CaptainAim> captainAims, Dictionary<Common.Enum.UnitColor, Square.SquareLoc> captainPositions)
        {
            this.Brain = brain;
            var fireSkillCaptainColors = captainAims.Where(kv => kv.Value.isUnleashSkill).Select(kv => kv.Key).ToList();
            var captainMovedColors = new HashSet<Common.Enum.UnitColor>();

            Dictionary<Common.Enum.UnitColor, float> baseScores;
            Dictionary<Common.Enum.UnitColor, float> decayRates;
            this.CalcSelectingParameters(brain, captainAims, captainPositions, out baseScores, out decayRates);
            // The enumerator is driven by hand inside a using block, so it is disposed even when
            // the caller stops iterating early.
            using (IEnumerator<Common.Enum.UnitColor> colorSelector = this.SelectColor(baseScores, decayRates).GetEnumerator())
            {
                while (colorSelector.MoveNext())
                {
                    BasicAIBrain.OperationAim aim = new BasicAIBrain.OperationAim{ color = colorSelector.Current};
                
                    if (!captainMovedColors.Contains(aim.color))
                    {
                        captainMovedColors.Add(aim.color);
                        aim.operationType = BasicAIBrain.OperationType.Move;
                        yield return aim;
                        aim = new BasicAIBrain.OperationAim{ color = colorSelector.Current}; // リセット
                    }


                    // 一回誰かを必殺技にしたらももういっこな使用禁止
                    if (fireSkillCaptainColors.Contains(aim.color))
                    {
                        fireSkillCaptainColors.Remove(aim.color);
                        aim.operationType = BasicAIBrain.OperationType.FireSkill;
                    }
                    else
                    {
                        aim.operationType = BasicAIBrain.OperationType.Attack;
                    }
                    yield return aim;
                }
            }
        }      

        /// <summary>
        /// 攻撃するキャプテンを決めるための初期スコア == basescoreと減衰率を決めるため
        /// </summary>
        private void CalcSelectingParameters(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, BasicAIBrain.CaptainAim> captainAims, Dictionary<Common.Enum.UnitColor, Square.SquareLoc> captainPositions, out Dictionary<Common.Enum.UnitColor, float> baseScores, out Dictionary<Common.Enum.UnitColor, float> decayRates)
        {
            baseScores = new Dictionary<Common.Enum.UnitColor, float>();
            decayRates = new Dictionary<Common.Enum.UnitColor, float>();

            // Computed as 5 minus the number of alive own captains, so with 3 alive it is 2.
            int deadCaptainCount = 5 - brain.SelfAliveCaptainUnitsEnumerable.Count();
            foreach (var aliveCaptain in brain.SelfAliveCaptainUnitsEnumerable)
            {
                Common.Enum.UnitColor color = aliveCaptain.Color;
                // captainAims must hold an entry for every alive color, or the indexer throws.
                // Example with an Attack aim, BaseMeanAttackDamage 100, BaseHealth 500, Health 300
                // and deadCaptainCount 2: 100 + 2 * 200 = 500. Any other aim type scores just 100.
                var basescore = captainAims[color].captainAimType == BasicAIBrain.CaptainAimType.Attack ? aliveCaptain.captain.BaseMeanAttackDamage + (deadCaptainCount * (aliveCaptain.captain.BaseHealth - aliveCaptain.captain.Health)) : aliveCaptain.captain.BaseMeanAttackDamage;
                baseScores.Add(color, basescore);
                // The same Attack captain at 300/500 gets 1 + (1 - 0.6) = 1.4, so damaged
                // attackers lose priority faster per pick. Any other aim type gets 1.
                var decayRate = captainAims[color].captainAimType == BasicAIBrain.CaptainAimType.Attack ? 1.0f + (1.0f - (float)aliveCaptain.captain.Health / aliveCaptain.captain.BaseHealth) : 1.0f;
                decayRates.Add(color, decayRate);
            }
        }

        private IEnumerable<Common.Enum.UnitColor> SelectColor(Dictionary<Common.Enum.UnitColor, float> baseScores, Dictionary<Common.Enum.UnitColor, float> decayRates)
        {
            List<Common.Enum.UnitColor> aliveColors = this.Brain.SelfAliveCaptainUnitsEnumerable.Select(cu => cu.Color).ToList();
            Dictionary<Common.Enum.UnitColor, int> countPerColor = aliveColors.ToDictionary(color => color, _ => 0);


            // With no alive own captains the sequence is empty, and SelectOperationAims then
            // yields nothing.
            if (aliveColors.Count <= 0)
            {
                Debug.LogWarning("all self captains dead");
                yield break;
            }

            // Each color is removed once it has been picked 36 times, and the loop runs 36 times
            // per alive color. So a fully consumed run gives every color exactly 36 picks, and the
            // list never empties mid-loop.
            for (int i = 6 * 6 * aliveColors.Count; i > 0; --i)
            {
                // Each color's score is recomputed from its current pick count on every iteration.
                var selectedColor = aliveColors.MaxBy(c => this.CalcSelectingColorScore(countPerColor[c], baseScores[c], decayRates[c]));
                yield return selectedColor;
                countPerColor[selectedColor]++;
                if (countPerColor[selectedColor] >= 6 * 6)
                {
                    aliveColors.Remove(selectedColor);
                }
            }
        }

        private float CalcSelectingColorScore(int count, float baseScore, float decayRate)
        {
            // Example with base 500 and decay 1.4: the first pick scores 501 / 1 = 501 and the
            // second 501 / 2.4 ≈ 208.75. The +1 terms keep a zero base score positive and the
            // divisor at least 1.
            return (baseScore + 1) / ((decayRate * count) + 1);
        }
    }
}
