/*
 * Wires a column shape, a dummy target, a push logic and a push visual into a pushing skill.
 * Unlike the unit and captain cores, the logic receives the column-specific shape response and
 * yields a LogicResponse carrying an AnimationBlock, and the target response is the untyped
 * TargetResponse. No targeted-unit mapping is overridden here.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CorePush : Core<ShapeResponse<ColumnShape.ColumnShapeShape>, ShapeResponse, TargetResponse, ShapeResponse<ColumnShape.ColumnShapeShape>, TargetResponse, LogicResponse<AnimationBlockLibrary.AnimationBlock>, ShapeResponse<ColumnShape.ColumnShapeShape>, LogicResponse<AnimationBlockLibrary.AnimationBlock>>
    {
        public ColumnShape shape;
        public DummyTarget target;
        public PushLogic logic;
        public PushVisual visual;

        public override Shape<ShapeResponse<ColumnShape.ColumnShapeShape>> GetShape()
        {
            return shape;
        }

        public override Target<ShapeResponse, TargetResponse> GetTarget()
        {
            return target;
        }

        public override Logic<ShapeResponse<ColumnShape.ColumnShapeShape>, TargetResponse, LogicResponse<AnimationBlockLibrary.AnimationBlock>> GetLogic()
        {
            return logic;
        }

        public override Visual<ShapeResponse<ColumnShape.ColumnShapeShape>, LogicResponse<AnimationBlockLibrary.AnimationBlock>> GetVisual()
        {
            return visual;
        }
    }
}
