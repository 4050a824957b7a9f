/*
 * Turns each living captain's aim and health into an ordered stream of operation aims.
 * SelectOperationAims gets a base score and decay rate per color from CalcSelectingParameters,
 * then walks the color sequence from SelectColor. The first time a color comes up it yields a Move
 * and then an action. Each appearance yields one action: FireSkill once for a skill-unleashing
 * captain, otherwise Attack. Brain is set on each call and read by SelectColor.
 */
using Belretec.Common.Enum;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Battle.AI.ReleaseRuleBasic {
	public class ReleaseRuleBasicOperationAimSelector : BasicAIBrain.IOperationAimSelector {

		public BasicAIBrain Brain {
			get; private set;
		}
		public void Init(BasicAIBrain brain){
		}

		public IEnumerable<BasicAIBrain.OperationAim> SelectOperationAims(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims, Dictionary<UnitColor, Square.SquareLoc> captainPositions) {

			Brain = brain;

			// Each skill color is taken out of this set on its first use, so FireSkill is yielded
			// at most once per color.
			HashSet<UnitColor> fireSkillCaptainColors = new HashSet<UnitColor>(
				captainAims.
				Where(kv =>  kv.Value.isUnleashSkill).
				Select(kv => kv.Key)
			);
			HashSet<UnitColor> captainMovedColors = new HashSet<UnitColor>();

			Dictionary<UnitColor, float> baseScores;
			Dictionary<UnitColor, float> decayRates;
			CalcSelectingParameters(brain, captainAims, captainPositions, out baseScores, out decayRates);

			using (IEnumerator<UnitColor> colorSelector = SelectColor(baseScores, decayRates).GetEnumerator()) {
				while (colorSelector.MoveNext()) {
					BasicAIBrain.OperationAim aim = new BasicAIBrain.OperationAim();
					aim.color = colorSelector.Current;

					// On a color's first appearance the Move is yielded and a fresh aim is built,
					// so the same pass still yields its FireSkill or Attack.
					if (!captainMovedColors.Contains(aim.color)) {
						captainMovedColors.Add(aim.color);
						aim.operationType = BasicAIBrain.OperationType.Move;
						yield return aim;

						aim = new BasicAIBrain.OperationAim();
						aim.color = colorSelector.Current;
					}

					if (fireSkillCaptainColors.Contains(aim.color)) {
						fireSkillCaptainColors.Remove(aim.color);
						aim.operationType = BasicAIBrain.OperationType.FireSkill;

					} else {
						aim.operationType = BasicAIBrain.OperationType.Attack;
					}
					yield return aim;
				}
			}
		}

		private void CalcSelectingParameters(
			BasicAIBrain brain, 
			Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims, 
			Dictionary<UnitColor, Square.SquareLoc> captainPositions, 
			out Dictionary<UnitColor, float> baseScores, out Dictionary<UnitColor, float> decayRates) {

			baseScores = new Dictionary<UnitColor, float>();
			decayRates = new Dictionary<UnitColor, float>();

			// Counts the captains not alive out of five; for example, three alive gives 2.
			int deadCaptains = 5 - brain.SelfAliveCaptainUnitsEnumerable.Count();

			foreach (CaptainUnit self in brain.SelfAliveCaptainUnitsEnumerable) {

				UnitColor color = self.Color;

				float baseScore;
				if (captainAims[color].captainAimType != BasicAIBrain.CaptainAimType.Attack) {
					// For aims other than Attack, lost health is weighted by the dead count. For
					// example, damage 10, base health 100, health 60 and 2 dead gives 10 + 2 * 40
					// = 90.
					baseScore = self.captain.BaseMeanAttackDamage + deadCaptains * (self.captain.BaseHealth - self.captain.Health);

				} else {
					baseScore = self.captain.BaseMeanAttackDamage;
				}

				baseScores.Add(color, baseScore);

				float decayRate;
				if (captainAims[color].captainAimType != BasicAIBrain.CaptainAimType.Attack) {
					// A health ratio of 0.6 gives a rate of 1.4, so wounded captains lose priority
					// faster as they are picked.
					decayRate = 1 + (1 - self.captain.Health / self.captain.BaseHealth);

				} else {
					decayRate = 1;
				}
				decayRates.Add(color, decayRate);
			}
		}

		private IEnumerable<UnitColor> SelectColor(Dictionary<UnitColor, float> baseScores, Dictionary<UnitColor, float> decayRates) {
			const int playDigest = 36;

			List<UnitColor> aliveColors = Brain.SelfAliveCaptainUnitsEnumerable.Select(cu => cu.Color).ToList();
			Dictionary<UnitColor, int> countPerColor = aliveColors.ToDictionary(color => color, _ => 0);

			// With no living captains nothing is yielded.
			if (aliveColors.Count <= 0) {
				Debug.LogWarning("all self captains dead");
				yield break;
			}

			// Negating and sorting ascending lists every scored color once, from highest base
			// score to lowest.
			foreach (UnitColor color in baseScores.Select(kv => new { kv.Key, Score = -kv.Value }).OrderBy(kv => kv.Score).Select(kv => kv.Key)) {
				yield return color;
			}

			// The loop makes 36 picks per living color, and a color leaves the pool after its 36th
			// pick, so the pool is empty only when the loop ends.
			for (int t = playDigest * aliveColors.Count; t > 0; t--) {
				UnitColor selectedColor = aliveColors.MaxBy(c => CalcSelectingColorScore(countPerColor[c], baseScores[c], decayRates[c]));
				yield return selectedColor;
				countPerColor[selectedColor] = countPerColor[selectedColor] + 1;
				if (countPerColor[selectedColor] >= playDigest) {
					aliveColors.Remove(selectedColor);
				}
			}
		}

		private float CalcSelectingColorScore(int count, float baseScore, float decayRate) {
			// The + 1 terms keep a zero score picked and avoid division by zero. For example, base
			// 9, rate 1.4 and count 2 gives 10 / 3.8 ≈ 2.63.
			return (baseScore + 1) / (decayRate * count + 1);
		}
	}

}
