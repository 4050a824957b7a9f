/*
 * Immutable snapshot of a card's level and experience bar for display, built by
 * CardParameterBuilderSource.LevelSource. Each diff is the value after growth minus the baseline
 * before it. The experience bounds are totals taken from the experience table, not amounts within
 * the level.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Constants;
using Belretec.Common;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.Parts
{
	public class LevelSource
	{
		/// <summary>現レベル </summary>
		public readonly long Level;

		/// <summary>今回上昇したレベル </summary>
		public readonly long LevelDiff;

		/// <summary>現在レベル上限 </summary>
		public readonly long MaxLevel;

		/// <summary>今回上昇した現在レベル上限 </summary>
		public readonly long MaxLevelDiff;

		/// <summary>現在レベルでの最低必要経験値</summary>
		public readonly long MinExperienceOnCurrentLevel;

		/// <summary>現在経験値</summary>
		public readonly long CurrentExperience;

		/// <summary>今回上昇した経験値</summary>
		public readonly long CurrentExperienceDiff;

		/// <summary>現在レベルでの必要経験値上限 </summary>
		public readonly long MaxExperienceOnCurrentLevel;

		public LevelSource(long lv, long lvdiff, long maxlv, long maxlvdiff, long minexp, long curexp, long curexpdiff, long maxexp)
		{
			this.Level = lv;
			this.LevelDiff = lvdiff;
			this.MaxLevel = maxlv;
			this.MaxLevelDiff = maxlvdiff;
			this.MinExperienceOnCurrentLevel = minexp;
			this.CurrentExperience = curexp;
			this.CurrentExperienceDiff = curexpdiff;
			this.MaxExperienceOnCurrentLevel = maxexp;
		}
		
		/// <summary>次の育成での必要経験値 </summary>
		public long NextExperience
		{
			// Experience still needed to reach the end of the bar; it is zero once experience
			// reaches that end, as at the level cap.
			get{ return MaxExperienceOnCurrentLevel - CurrentExperience; }
		}

	}
}
