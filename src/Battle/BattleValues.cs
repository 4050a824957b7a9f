/*
 * Plain per-battle settings reached through Singletons. The turn time defaults to 8, and the other
 * fields stay at their defaults until set.
 */
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;

namespace Belretec.Battle
{
	public class BattleValues
	{
		public void Init(Singletons singletons)
		{
			this.singletons = singletons;
		}

		protected Singletons singletons;

		public int turnTime = 8;

		public ISoundPlayable bgmPath;

		public long aiParameterId;

		public bool decideButtonEnabled;
	}
}
