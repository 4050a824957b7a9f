namespace Belretec.Common.Storage.Local
{
	/// <summary>
	/// The ids of the local data kept in a single fixed row.
	/// </summary>
	public enum LocalStorageIdEnum
	{
		ApplicationData = (int)Local.ApplicationData.Application,
	}
}
