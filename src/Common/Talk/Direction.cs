/*
 * Talk direction, Up at 0 or Down at 1.
 */
using Belretec.Common.Enum;
using Belretec.Common.Sounds;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.Talk
{
	public enum Direction
	{
		Up = 0,
		Down
	}
}
