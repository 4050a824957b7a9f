/*
 * Resolves the column a column shape is measured from. That is either the board edge column tied
 * to the caster's side or the caster's current column; unknown types give null.
 */
namespace Belretec.Battle.Skills
{
    public class ColumnPivot : Pivot
    {
        public enum PivotType { Global, CenteredOnCaster }
        public PivotType type;
        public ColumnShape.ColumnPivot GetPivot()
        {
            switch (type)
            {
                default:
                    return null;
                // The left player pivots on column 0 and the right on Width - 1, which is column 7
                // for Width 8.
                case PivotType.Global:
                    if (caster.Player == Singletons.players.LeftPlayer)
                        return new ColumnShape.ColumnPivot(0);
                    else
                        return new ColumnShape.ColumnPivot(caster.Field.Width - 1);
                case PivotType.CenteredOnCaster:
                    return new ColumnShape.ColumnPivot(caster.Square.location.x);
            }
        }
    }
}
