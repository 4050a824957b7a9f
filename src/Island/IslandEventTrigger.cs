/*
 * Island-scene subclass of the single-touch event trigger, adding no members.
 */
using Belretec.Common.UI.Input.Single;

namespace Belretec.Island
{
    public class IslandEventTrigger : SingleTouchEventTrigger
    {
    }
}
