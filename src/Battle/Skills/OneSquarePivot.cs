/*
 * Gives the caster's own square location as the pivot; any other type value falls through to a
 * default SquareLoc.
 */
namespace Belretec.Battle.Skills
{
    public class OneSquarePivot : Pivot
    {
        public enum PivotType { CasterSquare }
        public PivotType type;

        public Square.SquareLoc GetPivot()
        {
            switch (type)
            {
                case PivotType.CasterSquare:
                    return caster.Square.location;
            }
            return new Square.SquareLoc();
        }
    }
}
