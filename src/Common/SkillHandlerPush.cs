/*
 * Handler that writes a fixed pushed-row count into the explanation's placeholder and into each
 * ISetPush component on the skill's root object; the level is not used.
 */
using Belretec.Common.Storage;
using UnityEngine;
using Belretec.Battle.Skills;

namespace Belretec.Common
{
    public class SkillHandlerPush : SkillHandler
    {
        public int pushedRowCount;

        public override string GetExplanation(long level)
        {
            return string.Format(Data.explanation, pushedRowCount);
        }

        protected override void InitSkill(Skill skill, long level)
        {
            foreach (var pushComponent in skill.GetComponents<ISetPush>())
            {
                pushComponent.SetPushedRowCount(pushedRowCount);
            }
        }
    }
}
