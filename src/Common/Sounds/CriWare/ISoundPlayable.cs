/*
 * A sound to play: its type, cue sheet, cue name and start offset.
 */
using System;

namespace Belretec.Common.Sounds.CriWare
{
	public interface ISoundPlayable
	{
		SoundType Type { get; }

		string CueSheet { get; }

		string CueName { get; }

		float StartOffset { get; }
	}
}
