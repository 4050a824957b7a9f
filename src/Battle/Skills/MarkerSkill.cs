using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    /// <summary>
    /// A Skill tht does not have any visible Logic or Visual, 
    /// but is still used to mark units for a status effect or anything else.
    /// </summary>
    public abstract class MarkerSkill<TShapeResponse, TTarget> : Core<TShapeResponse, ShapeResponse, TargetResponse<TTarget>, ShapeResponse, TargetResponse, LogicResponse, ShapeResponse, LogicResponse> 
        where TShapeResponse : ShapeResponse
    {
        /// <summary>
        /// Abstract so that subclasses must supply the shape and target the marking depends on.
        /// </summary>
        protected MarkerSkill() : base()
        { }

        /// <summary>
        /// A marker has no logic and no visual: only its shape and target are read
        /// (GetTargetResponse).
        /// </summary>
        public override Logic<ShapeResponse, TargetResponse, LogicResponse> GetLogic()
        {
            return null;
        }

        public override Visual<ShapeResponse, LogicResponse> GetVisual()
        {
            return null;
        }
    }
}
