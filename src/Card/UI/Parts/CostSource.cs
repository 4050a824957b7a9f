/*
 * Cost after the change together with its difference from before.
 */
namespace Belretec.Card.UI.Parts
{
	public class CostSource
	{
		public readonly int Cost;
		public readonly int Diff;

		public CostSource(int cost, int diff)
		{
			this.Cost = cost;
			this.Diff = diff;
		}
	}
}
