/*
 * Speed after the change together with its difference from before.
 */
namespace Belretec.Card.UI.Parts
{
	public class SpeedSource
	{
		public readonly long Speed;
		public readonly long Diff;

		public SpeedSource(long spd, long diff)
		{
			this.Speed = spd;
			this.Diff = diff;
		}
	}
}
