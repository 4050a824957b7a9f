namespace Belretec.Network.API.Models
{
	// Marks a response or payload that refreshes a client cache; the work is done by the
	// *UpdatableExtension methods in Belretec.Common.Cache.

	public interface IOwnedCardUpdatable {}

	public interface IOwnedTileUpdatable {}

	public interface IUserTreasureUpdatable {}

	public interface IOwnedItemUpdatable {}

	public interface IUserStatusUpdatable {}

	public interface IUserInfoUpdatable {}

	public interface IEncyclopediaUpdatable {}

	public interface IGachaStatusUpdatable {}
}
