/*
 * Chooses a board square for each own captain by building a score board per captain and picking
 * its best free square. Init must run first: it creates shape scores per weapon type and captain
 * colour for both sides, plus push-power scores, and binds the weight delegates from the
 * calculator. SelectCaptainPositions is stepped as an IEnumerator that yields null between stages.
 * It orders the captains, lets the calculator refresh its weights, builds the boards, then assigns
 * squares one captain at a time, so later captains avoid squares already in ret. Each board starts
 * flat with opponent squares far negative, and then gets opponent and own action shapes applied
 * with the bound weights.
 */
using static Belretec.Battle.Skills.Target;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.AI.ReleaseRuleBasic {

	public class ReleaseRuleBasicCaptainPositionSelector : BasicAIBrain.ICaptainPositionSelector {

		protected const float DefaultScore = 1f;
		/// <summary>
		/// Opponent squares start here, far below DefaultScore, so they rank far below own squares.
		/// </summary>
		protected const float OpponentFieldScore = -999999f;

		private float killCaptainWeight;
		private float killableHealthPerAttack;

		public class PositionScoreWeight {
			public Func<CaptainUnit, CaptainUnit, float> SelfToSelfSkillWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> SelfToSelfPassiveWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> SelfToOpponentAttackWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> SelfToOpponentSkillWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> SelfToOpponentPassiveWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> OpponentToSelfAttackWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> OpponentToSelfSkillWeight { get; set; }
			public Func<CaptainUnit, CaptainUnit, float> OpponentToSelfPassiveWeight { get; set; }
			public Func<float> PushPowerWeight { get; set; }
			public Func<WeaponType, float> FrontRowWeight { get; set; }
		}

		/// <summary>
		/// These delegates supply the weight for every Apply call in the two AddPositionScore
		/// methods. The calculator fills them in Init.
		/// </summary>
		private readonly PositionScoreWeight positionScoreWeight = new PositionScoreWeight();

		public PositionScoreWeightCalculator positionScoreWeightCalculator = new PositionScoreWeightCalculator();

		protected Dictionary<WeaponType, CellScore> selfAttackShapeScorePerWeapon = new Dictionary<WeaponType, CellScore>();
		protected Dictionary<WeaponType, CellScore> opponentAttackShapeScorePerWeapon = new Dictionary<WeaponType, CellScore>();

		protected Dictionary<UnitColor, CellScore>  selfSkillShapeScore = new Dictionary<UnitColor, CellScore>();
		protected Dictionary<UnitColor, CellScore>  opponentSkillShapeScore = new Dictionary<UnitColor, CellScore>();

		protected Dictionary<UnitColor, CellScore> selfPassiveShapeScore = new Dictionary<UnitColor, CellScore>();
		protected Dictionary<UnitColor, CellScore> opponentPassiveShapeScore = new Dictionary<UnitColor, CellScore>();

		protected Dictionary<UnitColor, CellScore> pushPowerScore = new Dictionary<UnitColor, CellScore>();

		protected Dictionary<WeaponType, CellScore> frontRowShapeScorePerWeapon = new Dictionary<WeaponType, CellScore>();

		public ReleaseRuleBasicCaptainPositionSelector(
			PositionScoreWeightCalculator weightCalculator,
			float killCaptainWeight,
			float killableHealthPerAttack,
			int targetRowSword , int targetRowSpear , int targetRowBow , float targetRowAttenuation
			) {
			positionScoreWeightCalculator = weightCalculator;
			this.killCaptainWeight = killCaptainWeight;
			this.killableHealthPerAttack = killableHealthPerAttack;

			// One front-row board per weapon type. Each aims at its own row offset and shares the
			// same attenuation.
			frontRowShapeScorePerWeapon.Add(WeaponType.Sword  , new FrontRowScore(targetRowSword , targetRowAttenuation));
			frontRowShapeScorePerWeapon.Add(WeaponType.Spear  , new FrontRowScore(targetRowSpear , targetRowAttenuation));
			frontRowShapeScorePerWeapon.Add(WeaponType.Bow    , new FrontRowScore(targetRowBow   , targetRowAttenuation));
		}

		public BasicAIBrain Brain { get; set; }

		public void Init(BasicAIBrain brain) {

			// Attack shapes are keyed by weapon type, and only the first captain of each type
			// creates one. Skill and passive shapes are keyed by colour and added with Add, so a
			// repeated colour or a second Init call throws.
			foreach (var captain in brain.SelfCaptainUnits) {
				if (!selfAttackShapeScorePerWeapon.ContainsKey(captain.weapon.GetWeaponType())) {
					selfAttackShapeScorePerWeapon.Add(captain.weapon.GetWeaponType(), new AttackShapeScore(captain.weapon, brain, captain.Owner));
				}
				selfSkillShapeScore.Add(captain.Color, new SkillShapeScore(captain.captain.skill, brain));
				selfPassiveShapeScore.Add(captain.Color,new PassiveShapeScore(captain.captain.passiveSkill,brain));
			}
			foreach (var captain in brain.OpponentCaptainUnits) {
				if (!opponentAttackShapeScorePerWeapon.ContainsKey(captain.weapon.GetWeaponType())) {
					opponentAttackShapeScorePerWeapon.Add(captain.weapon.GetWeaponType(), new AttackShapeScore(captain.weapon, brain, captain.Owner));
				}
				opponentSkillShapeScore.Add(captain.Color, new SkillShapeScore(captain.captain.skill, brain));
				opponentPassiveShapeScore.Add(captain.Color, new PassiveShapeScore(captain.captain.passiveSkill, brain));

				// Push-power boards are keyed by opponent captain colour and built from that
				// captain's weapon and attack damage.
				pushPowerScore.Add(captain.Color, new PushPowerScore(brain, captain.captain, killCaptainWeight, killableHealthPerAttack));
			}

			positionScoreWeightCalculator.Init(positionScoreWeight);
		}

		public IEnumerator SelectCaptainPositions(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims, Dictionary<UnitColor, Square.SquareLoc> ret) {

			// Captains earlier in this list choose first, so they get the first claim on tied top
			// squares.
			List<UnitColor> ordered = SelectingOrder(brain, captainAims);

			yield return null;

			// Recalculate runs before the boards are built, because the weights it sets are read
			// during MakePositionScores.
			positionScoreWeightCalculator.Recalculate(brain, captainAims);

			Dictionary<UnitColor, PositionScore> positionScores = MakePositionScores(brain);

			yield return null;

			foreach (UnitColor color in ordered) {
				yield return null;

				// ret.Values already holds the squares chosen for earlier colours, and anything
				// ret held on entry, so a chosen square is not handed out twice. ret.Add throws if
				// a colour is already present.
				Square.SquareLoc loc = DecidePosition(positionScores[color], ret.Values);
				ret.Add(color, loc);
			}
		}

		/// <summary>
		/// Sorts ascending, so captains with the smallest key choose first, and OrderBy keeps
		/// captainAims' order for equal keys. Example with damage 10: an Attack aim unleashing a
		/// Foe or All skill gives 20, plain Attack gives 10, a Defend aim unleashing a Friend or
		/// All skill gives 5, and any other aim gives 0. Plain Defend scales 15 by missing health,
		/// so a captain at full health scores 0.
		/// </summary>
		public List<UnitColor> SelectingOrder(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims) {
			return captainAims.
				OrderBy(kv => {
					UnitColor  color = kv.Key;
					Captain captain = brain.SelfAliveCaptainUnitPerColor[color].captain;
					switch(kv.Value.captainAimType){
					case BasicAIBrain.CaptainAimType.Attack:
						if (kv.Value.isUnleashSkill && SkillIsAttack(captain)) {
							return captain.BaseMeanAttackDamage * 2;
						}else{
							return captain.BaseMeanAttackDamage;
						}
					case BasicAIBrain.CaptainAimType.Defend:
						if (kv.Value.isUnleashSkill && SkillIsDefend(captain)) {
							return captain.BaseMeanAttackDamage/2;
						}else{
							return captain.BaseMeanAttackDamage * 1.5f * (1 - captain.Health/captain.BaseHealth);
						}
					default:
						return 0;
					}
				}).
				Select(kv => kv.Key).
				ToList();
		}

		/// <summary>
		/// Foe and All targeting count as attacking. All also counts as defending in SkillIsDefend.
		/// </summary>
		private bool SkillIsAttack(Captain captain) {
			FriendOrFoe type = captain.skill.GetTargetFriendOrFoe();
			return type == Belretec.Battle.Skills.Target.FriendOrFoe.Foe || type == Belretec.Battle.Skills.Target.FriendOrFoe.All;
		}
		private bool SkillIsDefend(Captain captain){
			FriendOrFoe type = captain.skill.GetTargetFriendOrFoe();
			return type == Belretec.Battle.Skills.Target.FriendOrFoe.Friend || type == Belretec.Battle.Skills.Target.FriendOrFoe.All;
		}

		/// <summary>
		/// Groups candidates by equal score as they arrive and opens a new group whenever a lower
		/// score appears, so it relies on GetSortedSquareLocs giving non-increasing scores. When a
		/// lower score arrives, the current group is tried in random order and the first square not
		/// in reservedLocations is returned. If every square in the group is reserved, the search
		/// moves on to the next group. Example: scores 5, 5, 3 pick randomly between the two 5
		/// squares once the 3 is seen.
		/// </summary>
		private Square.SquareLoc DecidePosition(PositionScore positionScore, ICollection<Square.SquareLoc> reservedLocations) {

			List<Cell<float>> onMaxScoreLocs = new List<Cell<float>>();
			// Starting at float.MaxValue makes the first candidate open the first group with
			// nothing yet to try.
			float maxScore = float.MaxValue;
			foreach (Cell<float> loc in positionScore.GetSortedSquareLocs()) {
				if (maxScore > loc.model) {
					while (onMaxScoreLocs.Count > 0) {
						Cell<float> result = onMaxScoreLocs.Random();
						if (!reservedLocations.Contains(result.location)) {
							return result.location;
						} else {
							onMaxScoreLocs.Remove(result);
						}
					}
					maxScore = loc.model;
				}
				onMaxScoreLocs.Add(loc);
			}

			// Reached when no tried group had an unreserved square.
			Debug.LogError("not found valid Captain location");
			return new Square.SquareLoc(-1, -1);
		}

		/// <summary>
		/// 全ての自キャラについてスコアボードを作成して返す
		/// </summary>
		private Dictionary<UnitColor, PositionScore> MakePositionScores(BasicAIBrain brain) {
			// Brain is stored first because UpdateReferences hands it to every shape score.
			this.Brain = brain;

			PositionScore positionScore = new PositionScore();
			positionScore.Init(brain.Field, brain.Owner);

			// The base board is filled once and cloned per captain. Each captain's board starts
			// from the same defaults but collects its own shape contributions.
			ResetPositionScore(positionScore);
			UpdateReferences();

			List<CaptainUnit> aliveOpponentCaptainUnits = brain.OpponentAliveCaptainUnits;
			List<CaptainUnit> aliveSelfCaptainUnits = brain.SelfAliveCaptainUnits;
			Dictionary<UnitColor, PositionScore> result = new Dictionary<UnitColor, PositionScore>();
			foreach (var targetSelfCaptain in aliveSelfCaptainUnits) {
				PositionScore clone = positionScore.Clone();
				result.Add(targetSelfCaptain.Color, clone);

				AddPositionScoreByOpponentAction(clone, targetSelfCaptain, aliveOpponentCaptainUnits);
				AddPositionScoreBySelfAction(clone,targetSelfCaptain, aliveSelfCaptainUnits, aliveOpponentCaptainUnits);
			}

			// Only the base board is released; the clones are returned to the caller.
			positionScore.Release();

			return result;
		}

		private void ResetPositionScore(PositionScore positionScore){
			for (int x = 0; x < positionScore.Width; x++) {
				for (int y = 0; y < positionScore.Height; y++) {
					Cell<float> cell = positionScore.Get(x, y);
					if (positionScore.IsOpponent(cell)) {
						cell.model = OpponentFieldScore;
					} else {
						cell.model = DefaultScore;
					}
				}
			}
		}

		private void UpdateReferences(){
			UpdateReferences(selfAttackShapeScorePerWeapon.Values);
			UpdateReferences(selfSkillShapeScore.Values);
			UpdateReferences(selfPassiveShapeScore.Values);

			UpdateReferences(opponentAttackShapeScorePerWeapon.Values);
			UpdateReferences(opponentSkillShapeScore.Values);
			UpdateReferences(opponentPassiveShapeScore.Values);

			UpdateReferences(pushPowerScore.Values);
			UpdateReferences(frontRowShapeScorePerWeapon.Values);
		}

		private void UpdateReferences(ICollection<CellScore> shapeScores) { 
			foreach (var score in shapeScores) {
				score.UpdateReference(Brain);
			}
		}

		protected void AddPositionScoreBySelfAction(
		  PositionScore positionScore, CaptainUnit actionSelfCaptain, IEnumerable<CaptainUnit> aliveSelfCaptainUnits, IEnumerable<CaptainUnit> aliveOpponentCaptainUnits) {
			// These lookups throw if Init did not register this weapon type or colour.
			CellScore attackShape = selfAttackShapeScorePerWeapon[actionSelfCaptain.weapon.GetWeaponType()];
			CellScore skillShape = selfSkillShapeScore[actionSelfCaptain.Color];
			CellScore passiveShape = selfPassiveShapeScore[actionSelfCaptain.Color];
			CellScore frontRowShape = frontRowShapeScorePerWeapon[actionSelfCaptain.weapon.GetWeaponType()];

			foreach (CaptainUnit opponent in aliveOpponentCaptainUnits) {
				// Attack, skill and passive shapes are centred on each opponent's square. Skills
				// count only when charged, and skill and passive shapes only when their pivot
				// covers foes.
				positionScore.Apply(attackShape, opponent.Square.location, positionScoreWeight.SelfToOpponentAttackWeight.SafeCall(actionSelfCaptain, opponent, 0));

				if (actionSelfCaptain.captain.SkillCharged) {
					if (skillShape.Pivot == CellScore.PivotType.All || skillShape.Pivot == CellScore.PivotType.Foe) {
						positionScore.Apply(skillShape, opponent.Square.location, positionScoreWeight.SelfToOpponentSkillWeight.SafeCall( actionSelfCaptain, opponent, 0));
					}
				}

				if (passiveShape.Pivot == CellScore.PivotType.All || passiveShape.Pivot == CellScore.PivotType.Foe) {
					positionScore.Apply(passiveShape, opponent.Square.location, positionScoreWeight.SelfToOpponentPassiveWeight.SafeCall(actionSelfCaptain, opponent, 0));
				}
			}

			// Friend-pivot skill and passive shapes are centred on each own captain's square,
			// including the acting captain's own.
			foreach (CaptainUnit lookSelfCaptain in aliveSelfCaptainUnits) {

				if (actionSelfCaptain.captain.SkillCharged) {
					if (skillShape.Pivot == CellScore.PivotType.All || skillShape.Pivot == CellScore.PivotType.Friend) {
						positionScore.Apply(skillShape, lookSelfCaptain.Square.location, positionScoreWeight.SelfToSelfSkillWeight.SafeCall( actionSelfCaptain, lookSelfCaptain ,0));
					}
				}

				if (passiveShape.Pivot == CellScore.PivotType.All || passiveShape.Pivot == CellScore.PivotType.Friend) {
					positionScore.Apply(passiveShape, lookSelfCaptain.Square.location, positionScoreWeight.SelfToSelfPassiveWeight.SafeCall( actionSelfCaptain, lookSelfCaptain ,0));
				}

				positionScore.Apply(pushPowerScore[lookSelfCaptain.Color], actionSelfCaptain.Square.location, positionScoreWeight.PushPowerWeight.SafeCall(0));
			}

			// The front-row board is applied once per acting captain, after all other shapes.
			positionScore.Apply(frontRowShape, actionSelfCaptain.Square.location, positionScoreWeight.FrontRowWeight.SafeCall(actionSelfCaptain.weapon.GetWeaponType(), 0));
		}

		private void AddPositionScoreByOpponentAction(
		  PositionScore positionScore, CaptainUnit targetSelfCaptain, IEnumerable<CaptainUnit> aliveOpponentCaptainUnits){
			// Every alive opponent's attack, charged skill and foe-pivot passive is applied from
			// that opponent's square. The OpponentToSelf weights are computed for this target
			// captain.
			foreach (CaptainUnit actionOpponentCaptain in aliveOpponentCaptainUnits) {

				CellScore actionOpponentAttackShape = opponentAttackShapeScorePerWeapon[actionOpponentCaptain.weapon.GetWeaponType()];
				positionScore.Apply(
						actionOpponentAttackShape,
						actionOpponentCaptain.Square.location,
						positionScoreWeight.OpponentToSelfAttackWeight.SafeCall(actionOpponentCaptain, targetSelfCaptain, 0));

				CellScore actionOpponentSkillShape = opponentSkillShapeScore[actionOpponentCaptain.Color];
				if (actionOpponentCaptain.captain.SkillCharged) {
					if (actionOpponentSkillShape.Pivot == CellScore.PivotType.All || actionOpponentSkillShape.Pivot == CellScore.PivotType.Foe) {
						positionScore.Apply(
							actionOpponentSkillShape,
							actionOpponentCaptain.Square.location,
							positionScoreWeight.OpponentToSelfSkillWeight.SafeCall(actionOpponentCaptain, targetSelfCaptain , 0));

					}
				}

				CellScore actionOpponentPassiveShape = opponentPassiveShapeScore[actionOpponentCaptain.Color];
				if (actionOpponentPassiveShape.Pivot == CellScore.PivotType.All || actionOpponentPassiveShape.Pivot == CellScore.PivotType.Foe) {
					positionScore.Apply(
						actionOpponentPassiveShape,
						actionOpponentCaptain.Square.location,
						positionScoreWeight.OpponentToSelfPassiveWeight.SafeCall(actionOpponentCaptain, targetSelfCaptain , 0));
				}

			}
		}

	}

}
