/*
 * Defines a waiting state that keeps all of IslandChildRoot's default handlers.
 */
namespace Belretec.Island
{
	public class IslandWaitingState : IslandChildRoot
	{
		public IslandWaitingState()
		{
		}
	}
}
