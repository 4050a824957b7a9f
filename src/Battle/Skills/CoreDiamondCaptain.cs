/*
 * Wires a diamond shape, captain targeting, per-captain logic and a diamond visual into the Core
 * pipeline. The visual receives the diamond-specific shape response, and struck units are derived
 * from the captains that were targeted.
 */
using System.Collections.Generic;

namespace Belretec.Battle.Skills {
    public class CoreDiamondCaptain
            : Core< ShapeResponse< DiamondShape.DiamondShapeShape >, ShapeResponse, TargetResponse< List< Captain >>, ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<DiamondShape.DiamondShapeShape>, PerUnitLogic.PerUnitLogicResponse> {
        public DiamondShape shape;
        public CaptainTarget target;
        public PerCaptainLogic logic;
        public DiamondVisual visual;

        public override Shape< ShapeResponse< DiamondShape.DiamondShapeShape >> GetShape() {
            return shape;
        }

        public override Target< ShapeResponse, TargetResponse< List< Captain >>> GetTarget() {
            return target;
        }

        public override Logic< ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse> GetLogic() {
            return logic;
        }

        public override Visual< ShapeResponse<DiamondShape.DiamondShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual() {
            return visual;
        }

        /// <summary>
        /// Collects each targeted captain's Unit in target order, so the caller gets units even
        /// though the targeting works on captains.
        /// </summary>
        protected override List< Unit > GetTargetedUnits( TargetResponse< List< Captain >> targetResponse ) {
            var ret = new List< Unit >();

            foreach ( var captainOfUnit in targetResponse.target ) {
                ret.Add( captainOfUnit.Unit );
            }

            return ret;
        }
    }
}
