/*
 * Contract for skill visuals that supply a closing animation block once they finish.
 */
using AnimationBlockLibrary;

namespace Belretec.Battle.Skills
{
    public interface INeedsToBeEnded
    {
        AnimationBlock EndVisual();
    }
}
