/*
 * Wires a column shape, captain targeting, per-captain logic and a column visual into the Core
 * pipeline. The visual receives the column-specific shape response, while the target and logic see
 * it only as a plain ShapeResponse.
 */
using System.Collections.Generic;

namespace Belretec.Battle.Skills {
    public class CoreColumnCaptain : Core< ShapeResponse< ColumnShape.ColumnShapeShape >, ShapeResponse, TargetResponse< List< Captain >>, ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<ColumnShape.ColumnShapeShape>, PerUnitLogic.PerUnitLogicResponse> {
        public ColumnShape shape;
        public CaptainTarget target;
        public PerCaptainLogic logic;
        public ColumnVisual visual;

        public override Shape< ShapeResponse< ColumnShape.ColumnShapeShape >> GetShape() {
            return shape;
        }

        public override Target< ShapeResponse, TargetResponse< List< Captain >>> GetTarget() {
            return target;
        }

        public override Logic< ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse> GetLogic() {
            return logic;
        }

        public override Visual< ShapeResponse<ColumnShape.ColumnShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual() {
            return visual;
        }

        /// <summary>
        /// Maps each targeted captain to its Unit, keeping the target order; an empty target list
        /// gives an empty result.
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
