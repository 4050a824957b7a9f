/*
 * Wires an all-squares shape, unit targeting, per-unit logic and a colour-change visual into the
 * Core pipeline. It keeps the base GetTargetedUnits, so UnleashNormal and UnleashPassive report
 * struckUnits as null.
 */
using System.Collections.Generic;

namespace Belretec.Battle.Skills {
    public class CoreColorChange : Core< ShapeResponse, ShapeResponse, TargetResponse< List< Unit >>, ShapeResponse, TargetResponse< List< Unit >>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse, PerUnitLogic.PerUnitLogicResponse> {
        public AllSquaresShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public ColorChangeVisual visual;

        public override Shape< ShapeResponse > GetShape() {
            return shape;
        }

        public override Target< ShapeResponse, TargetResponse< List< Unit >>> GetTarget() {
            return target;
        }

        public override Logic< ShapeResponse, TargetResponse< List< Unit >>, PerUnitLogic.PerUnitLogicResponse > GetLogic() {
            return logic;
        }

        public override Visual< ShapeResponse, PerUnitLogic.PerUnitLogicResponse > GetVisual() {
            return visual;
        }
    }
}
