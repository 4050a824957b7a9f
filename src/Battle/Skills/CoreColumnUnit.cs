/*
 * Wires a column shape, unit targeting, per-unit logic and a column visual into the Core pipeline;
 * the targeted units themselves are reported as struck.
 */
using System.Collections.Generic;

namespace Belretec.Battle.Skills {
    public class CoreColumnUnit : Core< ShapeResponse< ColumnShape.ColumnShapeShape >, ShapeResponse, TargetResponse< List< Unit >>, ShapeResponse, TargetResponse< List< Unit >>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<ColumnShape.ColumnShapeShape>, PerUnitLogic.PerUnitLogicResponse> {
        public ColumnShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public ColumnVisual visual;

        public override Shape< ShapeResponse< ColumnShape.ColumnShapeShape >> GetShape() {
            return shape;
        }

        public override Target< ShapeResponse, TargetResponse< List< Unit >>> GetTarget() {
            return target;
        }

        public override Logic< ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse> GetLogic() {
            return logic;
        }

        public override Visual< ShapeResponse<ColumnShape.ColumnShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual() {
            return visual;
        }

        /// <summary>
        /// Returns the target response's own list rather than a copy, so struckUnits and the
        /// response share one list and any change to one shows in the other.
        /// </summary>
        protected override List< Unit > GetTargetedUnits( TargetResponse< List< Unit >> targetResponse ) {
            return targetResponse.target;
        }
    }
}
