/*
 * Resolves the square a rectangle or diamond shape is anchored to. That is the caster's corner of
 * the field, the caster's own square, or the square of a random unit found by running unitTarget
 * over an all-squares shape.
 */
namespace Belretec.Battle.Skills
{
    public class RectanglePivot : Pivot
    {
        public enum PivotType { Global, CenteredOnCaster, Unit }
        public PivotType type;
        public AllSquaresShape targetShape;
        public UnitTarget unitTarget;

        public RectangleShape.RectanglePivot GetPivot()
        {
            switch (type)
            {
                // An unhandled type returns null, which RectangleShape turns into an empty shape.
                default:
                    return null;
                case PivotType.Global:
                    // The left player anchors on (0, 0) and the right on the opposite corner
                    // (Width - 1, Height - 1).
                    if (caster.Player == Singletons.players.LeftPlayer)
                        return new RectangleShape.RectanglePivot(new Square.SquareLoc(0, 0));
                    else
                        return new RectangleShape.RectanglePivot(new Square.SquareLoc(caster.Field.Width - 1, caster.Field.Height - 1));
                case PivotType.CenteredOnCaster:
                    return new RectangleShape.RectanglePivot(caster.Square.location);
                case PivotType.Unit:
                    Square unitSquare = GetFromUnitTarget();
                    if (unitSquare == null)
                        return null;
                    return new RectangleShape.RectanglePivot(unitSquare.location);
            }
        }

        private Square GetFromUnitTarget()
        {
            var targets = unitTarget.GetTarget(targetShape.GetShape()).target;
            // Range(0, Count) draws an index below Count; an empty target shape yields no square.
            if (targets.Count == 0)
                return null;
            Unit target = targets[caster.Singletons.random.Range(0, targets.Count)];
            return target.Square;
        }
    }

}
