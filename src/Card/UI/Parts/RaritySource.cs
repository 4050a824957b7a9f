/*
 * Immutable snapshot of a card's rarity and rarity point bar for display, built by
 * CardParameterBuilderSource.RaritySource. IsRankUp is true when the rank, derived from the rarity
 * and limit breaks, differs between before and after. LimitBreak carries the count used for that
 * rank.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Constants;
using Belretec.Common;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.Parts
{
	/// <summary> レアリティ情報 </summary>
	public class RaritySource
	{
		/// <summary> レアリティ </summary>
		public readonly RarityData RarityData;

		/// <summary> ランクが上がったか </summary>
		public readonly bool IsRankUp;

		/// <summary>現在レアリティでの最低レアリティポイント </summary> 
		public readonly long MinRarityPointOnCurrentRarity;
		/// <summary>現在レアリティポイント </summary> 
		public readonly long CurrentRarityPoint;

		/// <summary>今回上昇したレアリティポイント </summary> 
		public readonly long CurrentRarityPointDiff;

		/// <summary>上限となるレアリポ </summary> 
		public readonly long MaxRarityPointOnCurrentRarity;

		/// <summary>突破可能回数</summary>
		public readonly long LimitBreak;

		/// <summary> ctor </summary>
		public RaritySource(RarityData rd, bool up, long min, long cur, long curdiff, long max, long lb)
		{
			this.RarityData = rd;
			this.IsRankUp = up;
			this.MinRarityPointOnCurrentRarity = min;
			this.CurrentRarityPoint = cur;
			this.CurrentRarityPointDiff = curdiff;
			this.MaxRarityPointOnCurrentRarity = max;
			this.LimitBreak = lb;
		}

		/// <summary>次のレアリティまでの必要レアリティポイント </summary>
		public long NextRarityPoint 
		{
		 	// Points still needed to reach the next rank; zero once the points have been clamped
		 	// to the maximum.
		 	get  { return MaxRarityPointOnCurrentRarity - CurrentRarityPoint; }
		}
	}
}
