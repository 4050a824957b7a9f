/*
 * Owner of playable sounds that can swap one sound for another.
 */
using System.Collections.Generic;

namespace Belretec.Common.Sounds.CriWare
{
	public interface ICriWareSoundOwner
	{
		IEnumerable<ISoundPlayable> Sounds { get; }

		void ReplaceSound(ISoundPlayable original, ISoundPlayable after);
	}
}
