/*
 * Attack after the change together with its difference from before.
 */
namespace Belretec.Card.UI.Parts
{
	public class AttackSource
	{
		public readonly long Attack;
		public readonly long Diff;

		public AttackSource(long atk, long diff)
		{
			this.Attack = atk;
			this.Diff = diff;
		}
	}
}
