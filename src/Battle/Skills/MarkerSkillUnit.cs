/*
 * Marker skill over units that returns an assigned shape, cast to the plain ShapeResponse form,
 * and a unit target; its logic and visual stay null.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class MarkerSkillUnit : MarkerSkill<ShapeResponse, List<Unit>>
    {
        public Shape shape;
        public UnitTarget target;

        public override Shape<ShapeResponse> GetShape()
        {
            return shape as Shape<ShapeResponse>;
        }

        public override Target<ShapeResponse, TargetResponse<List<Unit>>> GetTarget()
        {
            return target;
        }
    }
}
