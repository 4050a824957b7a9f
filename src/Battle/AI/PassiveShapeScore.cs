/*
 * Scores a triggered passive skill through the skill it triggers. Any other passive gets no skill
 * and a Self pivot.
 */
namespace Belretec.Battle.AI
{
    public class PassiveShapeScore : SkillShapeScore
    {
        public PassiveShapeScore(PassiveSkill passiveSkill, BasicAIBrain brain)
        {
            TriggeredPassiveSkill triggeredPassiveSkill = passiveSkill as TriggeredPassiveSkill;
            if (triggeredPassiveSkill != null)
            {
                SetSkill(triggeredPassiveSkill.triggeredSkill, brain);
            }
            else
            {
                skill = null;
                pivot = PivotType.Self;
            }
        }

        /// <summary>
        /// A passive that is not triggered leaves the previous skill in place.
        /// </summary>
        protected override void UpdateSkill(CaptainUnit captainUnit)
        {
            TriggeredPassiveSkill triggeredPassiveSkill = captainUnit.captain.passiveSkill as TriggeredPassiveSkill;

            if (triggeredPassiveSkill != null)
                skill = triggeredPassiveSkill.triggeredSkill;
        }
    }
}
