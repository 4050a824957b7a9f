/*
 * Holds a position as x and y ints, both 0 after the parameterless constructor, with no range
 * checks. SwapInfo uses two of these.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("SquareLocInfo")]
	public class SquareLocInfo : InfoBase
	{
		public int x;
		public int y;

		public SquareLocInfo() {}

		public SquareLocInfo(
			int x,
			int y
		)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			var item = "SquareLocInfo"
				+ " ( "
				+ "x: " + x
				+ ", y: " + y
				+ ")";
			return item;
		}
	}
}
