/*
 * Marker skill over captains that supplies an assigned shape and captain target, with no logic or
 * visual. The shape is cast, so a shape of another response type yields null.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class MarkerSkillCaptain : MarkerSkill<ShapeResponse, List<Captain>>
    {
        public Shape shape;
        public CaptainTarget target;

        public override Shape<ShapeResponse> GetShape()
        {
            return shape as Shape<ShapeResponse>;
        }

        public override Target<ShapeResponse, TargetResponse<List<Captain>>> GetTarget()
        {
            return target;
        }


    }
}
