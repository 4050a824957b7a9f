/*
 * Background effect kinds; None is 0, so an unset field reads as None.
 */
using Belretec.Common.Localization;
using Belretec.Common.Sounds;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using UnityEngine;

namespace Belretec.Common.UI
{
	public enum BackgroundEffectType
	{
		None,
		Gradation,
		Spotlight
	}
}
