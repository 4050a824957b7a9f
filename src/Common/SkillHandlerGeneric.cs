/*
 * Handler with no extra parameters: the explanation is shown as stored and a new skill receives
 * only its cost.
 */
using Belretec.Common.Storage;
using UnityEngine;
using Belretec.Battle.Skills;

namespace Belretec.Common
{
    public class SkillHandlerGeneric : SkillHandler
    {
        public override string GetExplanation(long level)
        {
            return Data.explanation;
        }

        protected override void InitSkill(Skill skill, long level)
        {
        }
    }
}
