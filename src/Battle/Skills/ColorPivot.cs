/*
 * Chooses a unit color for a skill to center on. It is either a random color from the caster's own
 * camp or the opposing camp, or the color of the casting unit itself.
 */
using Belretec.Common.Enum;

namespace Belretec.Battle.Skills
{
    public class ColorPivot : Pivot
    {
        public enum PivotType { Random, SameAsCaster }
        public enum FriendOrFoe { Friend, Foe }
        public PivotType type;
        public FriendOrFoe friendOrFoe;

        public UnitColor GetPivot()
        {
            switch (type)
            {
                // Any type other than the two handled ones yields UnitColor.None.
                default:
                    return UnitColor.None;
                case PivotType.Random:
                    if (friendOrFoe == FriendOrFoe.Foe)
                        return caster.Player.OtherPlayer.camp.GetRandomColor();
                    else
                        return caster.Player.camp.GetRandomColor();
                case PivotType.SameAsCaster:
                    return caster.Caster.Color;
            }
        }
    }

}
