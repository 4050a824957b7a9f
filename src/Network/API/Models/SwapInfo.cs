/*
 * Describes a swap between two positions, from and to, each a SquareLocInfo. Either may be null
 * after the parameterless constructor.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("SwapInfo")]
	public class SwapInfo : InfoBase
	{
		public SquareLocInfo from;
		public SquareLocInfo to;

		public SwapInfo() {}

		public SwapInfo(
			SquareLocInfo from,
			SquareLocInfo to
		)
		{
			this.from = from;
			this.to = to;
		}

		public override string ToString()
		{
			var item = "SwapInfo"
				+ " ( "
				+ "from: " + from
				+ ", to: " + to
				+ ")";
			return item;
		}
	}
}
