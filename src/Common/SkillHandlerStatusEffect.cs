/*
 * Handler that fills the explanation placeholder with statusTime and passes the same value to
 * SetTime on each ISetStatusEffect component of the new skill, regardless of level.
 */
using Belretec.Battle.Skills;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Common
{
    public class SkillHandlerStatusEffect : SkillHandler
    {
        public int statusTime;

        public override string GetExplanation(long level)
        {
            return string.Format(Data.explanation, statusTime);
        }

        protected override void InitSkill(Skill skill, long level)
        {
            foreach (var statusComponent in skill.GetComponents<ISetStatusEffect>())
            {
                statusComponent.SetTime(statusTime);
            }
        }
    }
}
