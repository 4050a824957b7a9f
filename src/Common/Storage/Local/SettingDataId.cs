/*
 * Setting ids: volume and mute pairs alternate from 0 to 5, then FrameRate at 10 and groups at
 * 100, 200 and 300.
 */
namespace Belretec.Common.Storage.Local
{
	public enum SettingDataId
	{
		BGMVolume,
		BGMIsMuting,
		SEVolume,
		SEIsMuting,
		VoiceVolume,
		VoiceIsMuting,
		FrameRate = 10,
		NotifyOperationMessage = 100,
		NotifyRationFull,
		NotifyAllTileFull,
		AbbreviateSummonEffect = 200,
		CompositionWithRPCards = 210,
		GooglePlayGamesAuthenticated = 300
	}
}
