/*
 * Siege peeking, with all behaviour inherited unchanged from IslandPeekingBase.
 */
namespace Belretec.Island
{
    public class IslandPeekingSiegeState : IslandPeekingBase
    {
    }
}
