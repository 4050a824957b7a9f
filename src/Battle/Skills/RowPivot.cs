/*
 * Resolves the row a row shape is measured from. A global pivot gives row 0 for the left player or
 * Height - 1 for the right; a caster-centered pivot gives the caster's current row; unknown types
 * give null.
 */
namespace Belretec.Battle.Skills
{
    public class RowPivot : Pivot
    {
        public enum PivotType { Global, CenteredOnCaster }
        public PivotType type;
        public RowShape.RowPivot GetPivot()
        {
            switch (type)
            {
                default:
                    return null;
                case PivotType.Global:
                    if (caster.Player == Singletons.players.LeftPlayer)
                        return new RowShape.RowPivot(0);
                    else
                        return new RowShape.RowPivot(caster.Field.Height - 1);
                case PivotType.CenteredOnCaster:
                    return new RowShape.RowPivot(caster.Square.location.y);
            }
        }
    }
}
