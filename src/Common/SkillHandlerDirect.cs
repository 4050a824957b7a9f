/*
 * Skill handler that scales a fixed value by a level-based growth ratio and passes the result to
 * the skill and to its explanation text.
 */
using Belretec.Common.Storage;
using UnityEngine;
using Belretec.Battle.Skills;

namespace Belretec.Common
{
    public class SkillHandlerDirect : SkillHandler
    {
        public int directValue;
        public long growthPatternId = 1;

        public override string GetExplanation(long level)
        {
            return string.Format(Data.explanation, GetValueWithGrowth(level).ToString());
        }

        protected override void InitSkill(Skill skill, long level)
        {
            var value = GetValueWithGrowth(level);
            foreach (var directComponent in skill.GetComponents<ISetDirect>())
            {
                directComponent.SetDirect(value);
            }
        }

        protected int GetValueWithGrowth(long level)
        {
            var growthDataOption = ParameterGrowthStorage.Instance.GetDataByPatternIdAndLevel(growthPatternId, level);
            if(growthDataOption.IsEmpty)
            {
                Debug.LogError($"GrowthPattern is not defined! patternId: {growthPatternId}, level: {level}");
                // Without a growth row for this pattern and level, the unscaled value is used.
                return directValue;
            }
            // The ratio is in thousandths and the result is floored: directValue 7 with
            // ratioPermill 1100 gives 7 * 1100 / 1000 = 7.7, so 7.
            return Mathf.FloorToInt(directValue * growthDataOption.Value.ratioPermill / 1000f);
        }
    }
}
