using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Belretec.Battle.Skills.Target;
using Belretec.Common.Enum;

namespace Belretec.Battle.AI
{
    public class BasicCaptainPositionSelector : BasicAIBrain.ICaptainPositionSelector
    {
        protected const float DefaultScore = 1f;
        protected const float OpponentFieldScore = -999999f;

        public class PositionScoreWeight
        {
            public Func<CaptainUnit, CaptainUnit, float> SelfToSelfSkillWeight { get; set; }
            public Func<CaptainUnit, CaptainUnit, float> SelfToSelfPassiveWeight { get; set; }
            public Func<CaptainUnit, CaptainUnit, float> SelfToOpponentAttackWeight { get; set; }
            public Func<CaptainUnit, CaptainUnit, float> SelfToOpponentSkillWeight { get; set; }
            public Func<CaptainUnit, CaptainUnit, float> SelfToOpponentPassiveWeight { get; set; }

            public Func<CaptainUnit, CaptainUnit, float> OpponentToSelfAttackWeight { get; set; }
            public Func<CaptainUnit, CaptainUnit, float> OpponentToSelfSkillWeight { get; set; }
            public Func<CaptainUnit, CaptainUnit, float> OpponentToSelfPassiveWeight { get; set; }
            public Func<WeaponType, float> FrontLineWeight { get; set; }
            public Func<float> MovementDistanceWeight { get; set; }
        }

        #region Fields
        private readonly PositionScoreWeight positionScoreWeight = new PositionScoreWeight();
        public PositionScoreWeightCalculator positionScoreWeightCalculator = new PositionScoreWeightCalculator();

        protected Dictionary<WeaponType, CellScore> selfAttackShapeScorePerWeapon = new Dictionary<WeaponType, CellScore>();
        protected Dictionary<WeaponType, CellScore> opponentAttackShapeScorePerWeapon = new Dictionary<WeaponType, CellScore>();
        protected Dictionary<UnitColor, CellScore> selfSkillShapeScore = new Dictionary<UnitColor, CellScore>();
        protected Dictionary<UnitColor, CellScore> opponentSkillShapeScore = new Dictionary<UnitColor, CellScore>();
        protected Dictionary<UnitColor, CellScore> selfPassiveShapeScore = new Dictionary<UnitColor, CellScore>();
        protected Dictionary<UnitColor, CellScore> opponentPassiveShapeScore = new Dictionary<UnitColor, CellScore>();

        protected Dictionary<WeaponType, CellScore> frontLineScorePerWeapon = new Dictionary<WeaponType, CellScore>();
        protected MovementDistanceScore movementDistanceScore = new MovementDistanceScore();
        #endregion

        public BasicCaptainPositionSelector(PositionScoreWeightCalculator weightCalculator, int targetFrontLine = 3)
        {
            positionScoreWeightCalculator = weightCalculator;
            TargetFrontLine = targetFrontLine;
        }

        public int TargetFrontLine { get; set; }

        public BasicAIBrain Brain { get; set; }

        public void Init(BasicAIBrain brain)
        {
            foreach (CaptainUnit c in brain.SelfCaptainUnits)
            {
                if (!selfAttackShapeScorePerWeapon.ContainsKey(c.weapon.GetWeaponType()))
                    selfAttackShapeScorePerWeapon.Add(c.weapon.GetWeaponType(), new AttackShapeScore(c.weapon, brain, c.Owner));
                selfSkillShapeScore.Add(c.Color, new SkillShapeScore(c.captain.skill, brain));
                selfPassiveShapeScore.Add(c.Color, new PassiveShapeScore(c.captain.passiveSkill, brain));

                if (!frontLineScorePerWeapon.ContainsKey(c.weapon.GetWeaponType()))
                    frontLineScorePerWeapon.Add(c.weapon.GetWeaponType(), new FrontLineScore(brain, c.weapon, TargetFrontLine));
            }

            foreach (CaptainUnit c in brain.OpponentCaptainUnits)
            {
                if (!opponentAttackShapeScorePerWeapon.ContainsKey(c.weapon.GetWeaponType()))
                    opponentAttackShapeScorePerWeapon.Add(c.weapon.GetWeaponType(), new AttackShapeScore(c.weapon, brain, c.Owner));
                opponentSkillShapeScore.Add(c.Color, new SkillShapeScore(c.captain.skill, brain));
                opponentPassiveShapeScore.Add(c.Color, new PassiveShapeScore(c.captain.passiveSkill, brain));
            }

            positionScoreWeightCalculator.Init(positionScoreWeight);
        }

        public IEnumerator SelectCaptainPositions(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims
            , Dictionary<UnitColor, Square.SquareLoc> ret)
        {
            // SelectingOrder
            List<UnitColor> ordered = SelectingOrder(brain, captainAims);
            yield return null;

            positionScoreWeightCalculator.Recalculate(brain, captainAims);        // 먼저 Weight 계산... 모든 점수 계산에 영향을 주므로... 점수 계산 전에 실행

            // make map
            Dictionary<UnitColor, PositionScore> positionScores = MakePositionScores(brain);
            yield return null;

            // decide
            foreach (UnitColor color in ordered)
            {
                yield return null;

                Square.SquareLoc loc = DecidePosition(positionScores[color], ret.Values);
                ret.Add(color, loc);
            }
        }

        public List<UnitColor> SelectingOrder(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims)
        {
            return captainAims
                .OrderBy(kv =>
                {
                    UnitColor color = kv.Key;
                    Captain unit = brain.SelfAliveCaptainUnitPerColor[color].captain;
                    return kv.Value.captainAimType == BasicAIBrain.CaptainAimType.Attack
                            ? (kv.Value.isUnleashSkill && SkillIsAttack(unit)
                                ? -unit.BaseMeanAttackDamage * 2f
                                : -unit.BaseMeanAttackDamage)
                            : kv.Value.captainAimType == BasicAIBrain.CaptainAimType.Defend
                                ? (kv.Value.isUnleashSkill && SkillIsDefend(unit)
                                    ? -unit.BaseMeanAttackDamage / 2f
                                    : -unit.BaseMeanAttackDamage * 1.5f *
                                      (1f - (unit.Health / (float) unit.BaseHealth)))
                                : 0;
                })
                .Select(kv => kv.Key)
                .ToList();
        }

        private bool SkillIsAttack(Captain captain)
        {
            FriendOrFoe target = captain.skill.GetTargetFriendOrFoe();
            return target == FriendOrFoe.Foe || target == FriendOrFoe.All;
        }

        private bool SkillIsDefend(Captain captain)
        {
            FriendOrFoe target = captain.skill.GetTargetFriendOrFoe();
            return target == FriendOrFoe.Friend || target == FriendOrFoe.All;
        }

        private Square.SquareLoc DecidePosition(PositionScore positionScore, ICollection<Square.SquareLoc> reservedLocations)
        {
            List<Cell<float>> finds = new List<Cell<float>>();
            float maxModel = float.MaxValue;

            foreach (Cell<float> loc in positionScore.GetSortedSquareLocs())
            {
                if (maxModel > loc.model)
                {
                    while (finds.Count > 0)
                    {
                        Cell<float> random = finds.Random();
                        if (!reservedLocations.Contains(random.location))
                            return random.location;

                        finds.Remove(random);
                    }

                    maxModel = loc.model;
                }

                finds.Add(loc);
            }

#if UNITY_EDITOR
            UnityEngine.Debug.LogError("not found valid Captain location");
#endif
            return new Square.SquareLoc(-1, -1);
        }

        #region map
        private Dictionary<UnitColor, PositionScore> MakePositionScores(BasicAIBrain brain)
        {
            Brain = brain;

            PositionScore scoreZero = new PositionScore();
            scoreZero.Init(brain.Field, brain.Owner);
            ResetPositionScore(scoreZero);
            UpdateReferences();

            List<CaptainUnit> aliveOpponentCaptainUnits = brain.OpponentAliveCaptainUnits;
            List<CaptainUnit> aliveSelfCaptainUnits = brain.SelfAliveCaptainUnits;
            Dictionary<UnitColor, PositionScore> ret = new Dictionary<UnitColor, PositionScore>();
            foreach (CaptainUnit cu in aliveSelfCaptainUnits)
            {
                // make zero score for each self captain location
                PositionScore positionScore = scoreZero.Clone();
                ret.Add(cu.Color, positionScore);

                // set opponent-action's score
                AddPositionScoreByOpponentAction(positionScore, cu, aliveOpponentCaptainUnits);

                // set self-action's score
                AddPositionScoreBySelfAction(positionScore, cu, aliveSelfCaptainUnits, aliveOpponentCaptainUnits);
            }
            scoreZero.Release();

            return ret;
        }

        private void ResetPositionScore(PositionScore positionScore)
        {
            for (int x = 0; x < positionScore.Width; x++)
            {
                for (int y = 0; y < positionScore.Height; y++)
                {
                    Cell<float> cell = positionScore.Get(x, y);
                    if (positionScore.IsOpponent(cell))
                        cell.model = OpponentFieldScore;
                    else
                        cell.model = DefaultScore;
                }
            }
        }

        private void UpdateReferences()
        {
            UpdateReferences(selfAttackShapeScorePerWeapon.Values);
            UpdateReferences(selfSkillShapeScore.Values);
            UpdateReferences(selfPassiveShapeScore.Values);
            UpdateReferences(opponentAttackShapeScorePerWeapon.Values);
            UpdateReferences(opponentSkillShapeScore.Values);
            UpdateReferences(opponentPassiveShapeScore.Values);

            UpdateReferences(frontLineScorePerWeapon.Values);
        }

        private void UpdateReferences(IEnumerable<CellScore> shapeScores)
        {
            foreach (var shape in shapeScores)
            {
                shape.UpdateReference(Brain);
            }
        }

        // if you make a strategy for captain, modify this code
        protected void AddPositionScoreBySelfAction(PositionScore positionScore, CaptainUnit actionSelfCaptain, IEnumerable<CaptainUnit> aliveSelfCaptainUnits,
            IEnumerable<CaptainUnit> aliveOpponentCaptainUnits)
        {
            // self attack
            CellScore weaponScore = selfAttackShapeScorePerWeapon[actionSelfCaptain.weapon.GetWeaponType()];

            // self skill
            CellScore selfSkillScore = selfSkillShapeScore[actionSelfCaptain.Color];

            // self passive skill
            CellScore selfPassiveSkillScore = selfPassiveShapeScore[actionSelfCaptain.Color];

            foreach (CaptainUnit opponentCaptain in aliveOpponentCaptainUnits)
            {
                positionScore.Apply(weaponScore, opponentCaptain.Square.location,
                    positionScoreWeight.SelfToOpponentAttackWeight.SafeCall(actionSelfCaptain, opponentCaptain, 0f));

                if (actionSelfCaptain.captain.SkillCharged)
                {
                    if (selfSkillScore.Pivot == CellScore.PivotType.All || selfSkillScore.Pivot == CellScore.PivotType.Foe)
                        positionScore.Apply(selfSkillScore, opponentCaptain.Square.location,
                            positionScoreWeight.SelfToOpponentSkillWeight.SafeCall(actionSelfCaptain, opponentCaptain, 0f));
                }

                if(selfPassiveSkillScore.Pivot == CellScore.PivotType.All || selfPassiveSkillScore.Pivot == CellScore.PivotType.Foe)
                    positionScore.Apply(selfPassiveSkillScore, opponentCaptain.Square.location,
                        positionScoreWeight.SelfToOpponentPassiveWeight.SafeCall(actionSelfCaptain, opponentCaptain, 0f));
            }

            foreach (CaptainUnit selfCaptain in aliveSelfCaptainUnits)
            {
                if (actionSelfCaptain.captain.SkillCharged)
                {
                    if (selfSkillScore.Pivot == CellScore.PivotType.All || selfSkillScore.Pivot == CellScore.PivotType.Friend)
                        positionScore.Apply(selfSkillScore, selfCaptain.Square.location,
                            positionScoreWeight.SelfToSelfSkillWeight.SafeCall(actionSelfCaptain, selfCaptain, 0f));
                }

                if (selfPassiveSkillScore.Pivot == CellScore.PivotType.All || selfPassiveSkillScore.Pivot == CellScore.PivotType.Friend)
                    positionScore.Apply(selfPassiveSkillScore, selfCaptain.Square.location,
                        positionScoreWeight.SelfToSelfPassiveWeight.SafeCall(actionSelfCaptain, selfCaptain, 0f));
            }

            positionScore.Apply(frontLineScorePerWeapon[actionSelfCaptain.weapon.GetWeaponType()], 
                actionSelfCaptain.Square.location,
                positionScoreWeight.FrontLineWeight.SafeCall(actionSelfCaptain.weapon.GetWeaponType(), 0f));
            positionScore.Apply(movementDistanceScore, actionSelfCaptain.Square.location,
                positionScoreWeight.MovementDistanceWeight.SafeCall(0f));
        }

        private void AddPositionScoreByOpponentAction(PositionScore positionScore, CaptainUnit targetSelfCaptain, IEnumerable<CaptainUnit> aliveOpponentCaptainUnits)
        {
            // foreach opponent captain
            foreach (CaptainUnit opponentCaptain in aliveOpponentCaptainUnits)
            {
                // opponent attack
                CellScore weaponScore = opponentAttackShapeScorePerWeapon[opponentCaptain.weapon.GetWeaponType()];
                positionScore.Apply(weaponScore, opponentCaptain.Square.location,
                    positionScoreWeight.OpponentToSelfAttackWeight.SafeCall(opponentCaptain, targetSelfCaptain, 0f));

                // opponent skill
                CellScore skillScore = opponentSkillShapeScore[opponentCaptain.Color];
                if (opponentCaptain.captain.SkillCharged)
                {
                    if (skillScore.Pivot == CellScore.PivotType.All || skillScore.Pivot == CellScore.PivotType.Foe)
                        positionScore.Apply(skillScore, opponentCaptain.Square.location,
                            positionScoreWeight.OpponentToSelfSkillWeight.SafeCall(opponentCaptain, targetSelfCaptain, 0f));
                }

                // opponent passive skill
                CellScore passiveScore = opponentPassiveShapeScore[opponentCaptain.Color];
                if(passiveScore.Pivot == CellScore.PivotType.All || passiveScore.Pivot == CellScore.PivotType.Foe)
                    positionScore.Apply(passiveScore, opponentCaptain.Square.location,
                        positionScoreWeight.OpponentToSelfPassiveWeight.SafeCall(opponentCaptain, targetSelfCaptain, 0f));
            }
        }
        #endregion
    }
}
