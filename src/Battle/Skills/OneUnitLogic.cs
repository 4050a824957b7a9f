using UnityEngine;

using System;
using Belretec.Battle.StatusEffects;

namespace Belretec.Battle.Skills
{
    /// <summary>
    /// Should be used by captain Skills, where there is only one Unit being targeted.
    /// </summary>
    public abstract class OneUnitLogic : ShapelessLogic<TargetResponse<Unit>, OneUnitLogic.OneUnitLogicResponse>
    {
        /// <summary>
        /// Sealed so subclasses always see exactly one unit.
        /// </summary>
        public sealed override OneUnitLogicResponse ApplyLogic(TargetResponse<Unit> target)
        {
            return Logic(target.target);
        }

        public abstract OneUnitLogicResponse Logic(Unit u);

        /// <summary>
        /// Holds a unit's animation and a hook that receives the shared end animation.
        /// </summary>
        public class OneUnitLogicResponse : LogicResponse
        {
            public AnimationBlockLibrary.AnimationBlock animationBlock;
            public Action<Func<AnimationBlockLibrary.AnimationBlock>> setEndVisual; // I.e. the logic declares what happens at the end of a skill, which every unit participates in. E.g. a status effect might have an end visual

            public OneUnitLogicResponse(AnimationBlockLibrary.AnimationBlock animationBlock, Action<Func<AnimationBlockLibrary.AnimationBlock>> setEndVisual) : base()
            {
                this.animationBlock = animationBlock;
                this.setEndVisual = setEndVisual;
            }
        }
    }
}
