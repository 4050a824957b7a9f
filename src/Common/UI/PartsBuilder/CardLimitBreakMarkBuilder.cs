/*
 * Displays a rarity's limit-break mark: Build stores the rarity, then loads its icon path into the
 * image, which is hidden with an error log when loading fails.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;
using Belretec.Card;

namespace Belretec.Common.UI.PartsBuilder
{
	/// <summary>
	/// カードのリミットブレイクを扱うビルダー
	/// </summary>
	public class CardLimitBreakMarkBuilder : BuilderBase<RarityData> 
	{
		/// <summary>
		/// ビルドしているレア度情報
		/// </summary>
		public RarityData rarity{ get ; protected set ; }

		[SerializeField] private Image mark = null ;
		public override void Build(RarityData model)
		{
			rarity = model ;
			LoadMark(model) ;
		}

		protected void LoadMark(RarityData rarity)
		{
			// The image is shown only when the load call reports success.
			mark.enabled = mark.LoadOrBlankFromResources(rarity.RarityLimitBreakIconImagePath) ;

			if(!mark.enabled)
			{
				// 適切な画像が無いレア度が渡された場合はログを表示する
				Debug.LogError(CardErrorMessage.CannotFindRarityData(rarity.id)) ;
			}
		}

		public override void ReleaseResources()
		{
			// LoadMark dereferences mark, so Build must not be called after this.
			mark = null;
		}
	}
}
