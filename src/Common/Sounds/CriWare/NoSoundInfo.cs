/*
 * Stands for silence: a NoSound type with empty cue names and a zero offset, which Play completes
 * at once without logging an error.
 */
using System;

namespace Belretec.Common.Sounds.CriWare {
	/// <summary>
	/// 無音状態Infoの作成用．再生時に余計なログを出さない
	/// </summary>
	[Serializable]
	public class NoSoundInfo : ISoundPlayable {
		public SoundType Type => SoundType.NoSound;
		public string CueSheet => string.Empty;
		public string CueName => string.Empty;
		public float StartOffset => 0f;
		public static NoSoundInfo NoSound() => new NoSoundInfo();
	}
}
