/*
 * HP after the change together with its difference from before.
 */
namespace Belretec.Card.UI.Parts
{
	public class HpSource
	{
		public readonly long Hp;
		public readonly long Diff;

		public HpSource(long hp, long diff)
		{
			this.Hp = hp;
			this.Diff = diff;
		}
	}
}
