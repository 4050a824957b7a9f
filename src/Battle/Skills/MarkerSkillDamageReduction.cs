/*
 * Marker skill that selects units with a column shape and a unit target. It runs no logic or
 * visual itself, and its column shape needs no cast.
 */
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
    public class MarkerSkillDamageReduction : MarkerSkill<ShapeResponse<ColumnShape.ColumnShapeShape>, List<Unit>>
    {
        public ColumnShape shape;
        public UnitTarget target;

        public override Shape<ShapeResponse<ColumnShape.ColumnShapeShape>> GetShape()
        {
            return shape;
        }

        public override Target<ShapeResponse, TargetResponse<List<Unit>>> GetTarget()
        {
            return target;
        }
    }
}
