/*
 * Notification ids spaced by hundreds, with PushStartId at 10000, far above the rest.
 */
namespace Belretec.Common.Notifications
{
	public enum NotificationId
	{
		RationFull = 100,
		OneTileFull = 200,
		AllTileFull = 210,
		BoostItemFinished = 300,
		PushStartId = 10000
	}
}
