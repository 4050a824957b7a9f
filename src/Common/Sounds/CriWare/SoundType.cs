/*
 * Sound channels BGM, SE and Voice, plus NoSound at 3.
 */
namespace Belretec.Common.Sounds.CriWare
{
	public enum SoundType
	{
		BGM,
		SE,
		Voice,
		NoSound
	}
}
