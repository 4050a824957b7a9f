/*
 * Carries the caller that the warehouse UI hands sell, place and withdraw requests to.
 */
namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseUIArgument {
		public TileWarehouseUIArgument(
			ITileWarehouseUICaller caller
		) {
			this.Caller = caller;
		}

		public ITileWarehouseUICaller Caller { get; protected set; }
	}
}
