/*
 * Decides for each alive own captain whether to attack or defend, based on the share of base
 * health it has left, and marks the skill for unleashing whenever it is charged. It yields one
 * frame before each captain, spreading the work across frames. Results are added to the caller's
 * dictionary, keyed by color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class BasicCaptainAimSelector : BasicAIBrain.ICaptainAimSelector
    {
        /// <summary>
        /// Without an argument the threshold is 0.1; the factory's value is clamped into the range
        /// from 0 to 1.
        /// </summary>
        public BasicCaptainAimSelector()
        {
            EnergeticHealthRatio = 0.1f;
        }

        public BasicCaptainAimSelector(float energeticHealthRatio)
        {
            EnergeticHealthRatio = Mathf.Clamp01(energeticHealthRatio);
        }

        public float EnergeticHealthRatio
        {
            get;
            set;
        }

        public void Init(BasicAIBrain brain)
        {
        }

        public IEnumerator SelectCaptainAim(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, BasicAIBrain.CaptainAim> ret)
        {
            foreach (var captainUnit in brain.SelfAliveCaptainUnitsEnumerable)
            {
                yield return null;
                var aim = new BasicAIBrain.CaptainAim();

                aim.captainAimType = SelectCaptainAimType(brain, captainUnit);
                aim.isUnleashSkill = captainUnit.captain.SkillCharged;

                // Add throws if the color is already present, so ret must start empty;
                // MakeMoveAsync passes a new dictionary.
                ret.Add(captainUnit.Color, aim);
            }
        }

        private BasicAIBrain.CaptainAimType SelectCaptainAimType(BasicAIBrain brain, CaptainUnit captainUnit)
        {
            // The loop only yields alive captains, so this guard only logs an error and falls back
            // to Attack.
            if (captainUnit.captain.IsDead)
            {
                Debug.LogError("cannot calculate dead captain's score");
                return BasicAIBrain.CaptainAimType.Attack;
            }

            if (!IsEnergetic(captainUnit.captain))
            {
                return BasicAIBrain.CaptainAimType.Defend;
            }

            return BasicAIBrain.CaptainAimType.Attack;
        }

        private bool IsEnergetic(Captain captain)
        {
            // Equal counts as energetic. For example, Health 30 of BaseHealth 100 with threshold
            // 0.5 gives 0.3, so the captain defends.
            return ((float)captain.Health / captain.BaseHealth) >= EnergeticHealthRatio;
        }
    }
}
