/*
 * Base for logics that ignore the shape. The sealed two-argument ApplyLogic discards the shape
 * response and forwards the target to the one-argument form that subclasses implement.
 */
namespace Belretec.Battle.Skills
{
    public abstract class ShapelessLogic<TTargetResponse, TLogicResponse> : Logic<ShapeResponse, TTargetResponse, TLogicResponse>
        where TTargetResponse : TargetResponse
        where TLogicResponse : LogicResponse
    {
        public sealed override TLogicResponse ApplyLogic(TTargetResponse target, ShapeResponse shapeResponse)
        {
            return ApplyLogic(target);
        }

        public abstract TLogicResponse ApplyLogic(TTargetResponse target);

        protected ShapelessLogic()
            : base() { }
    }
}
