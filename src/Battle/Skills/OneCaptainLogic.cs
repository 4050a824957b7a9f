using System;

namespace Belretec.Battle.Skills
{
    /// <summary>
    /// Should be used by captain Skills, where there is only one captain being targeted.
    /// </summary>
    public abstract class OneCaptainLogic : ShapelessLogic<TargetResponse<Captain>, OneCaptainLogic.OneCaptainLogicResponse>
    {
        /// <summary>
        /// Sealed, so every captain logic gets exactly one captain and derived classes only
        /// implement Logic.
        /// </summary>
        public sealed override OneCaptainLogicResponse ApplyLogic(TargetResponse<Captain> target)
        {
            return Logic(target.target);
        }

        public abstract OneCaptainLogicResponse Logic(Captain c);

        /// <summary>
        /// Holds the animation for one captain and a hook that receives the skill-wide end
        /// animation.
        /// </summary>
        public class OneCaptainLogicResponse : LogicResponse
        {
            public AnimationBlockLibrary.AnimationBlock animationBlock;
            public Action<Func<AnimationBlockLibrary.AnimationBlock>> setEndVisual; // I.e. the logic declares what happens at the end of a skill, which every unit participates in. E.g. a status effect might have an end visual

            public OneCaptainLogicResponse(AnimationBlockLibrary.AnimationBlock animationBlock, Action<Func<AnimationBlockLibrary.AnimationBlock>> setEndVisual) : base()
            {
                this.animationBlock = animationBlock;
                this.setEndVisual = setEndVisual;
            }
        }
    }
}
