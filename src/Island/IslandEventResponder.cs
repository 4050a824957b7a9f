/*
 * Island-scene subclass of EventResponder that adds no members.
 */
using Belretec.Common.UI.Input.Single;

namespace Belretec.Island
{
    public class IslandEventResponder : EventResponder
    {
    }
}
