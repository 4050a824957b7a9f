/*
 * Fills one deck-selection bench slot with an owned card's level, HP, attack, speed, hero name and
 * skills, or with placeholder text when the slot is empty. Init loads the frame and no-browse
 * sprites from the bench's color data. ShowCard and HideCard both compare against
 * currentOwnedCardId, so a repeated call for the same card, or a repeated hide, returns at once
 * without rebuilding the slot.
 */
using Belretec.Common.Storage;
using Belretec.Card.UI.Selection;
using Belretec.Network.API.Models;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace Belretec.Card.UI.DeckSelect
{
	public class DeckScrollBenchItemBuilder : OwnedCardBenchItemBuilder
	{
		[SerializeField]
		Image noBrowseableImage;
		[SerializeField]
		Image frameImage;
		[SerializeField]
		Text nameText;
		[SerializeField]
		Text hpText;
		[SerializeField]
		Text attackText;
		[SerializeField]
		Text speedText;
		[SerializeField]
		DeckScrollBenchItemSkillBuilder parameterBuilder = null;

		/// <summary>
		/// Id of the card drawn now: null means nothing drawn yet, and OwnedCardInfo.UndefinedId
		/// means the hidden placeholder is shown.
		/// </summary>
		long? currentOwnedCardId = null;

		protected override void Init()
		{
			// Reset before base.Init so the next ShowCard or HideCard after re-initialising always
			// redraws.
			currentOwnedCardId = null;
			base.Init();
			var colorOption = ColorStorage.Instance.GetColorData(benchItem.BenchId);
			// If this bench id has no color data, the sprites keep whatever they had before.
			if (colorOption.IsEmpty)
			{
				Debug.Log("not found color {0}".Fmt(benchItem.BenchId));
				return;
			}

			var color = colorOption.Get();
			frameImage.sprite = Resources.Load<Sprite>(color.DeckSelectRibbonFrameImagePath);
			noBrowseableImage.sprite = Resources.Load<Sprite>(color.DeckSelectNoBrowseableImagePath);
		}

		protected override ThumbnailCardBuilder GetBuilder(Transform parent)
		{
			var builder = base.GetBuilder(parent);
			builder.SetBottomBandEnabled(true);
			// The thumbnail's head label reads Lv, and ShowCard writes the level number into the
			// bottom band enabled here.
			builder.HeadText.text = "Lv";
			return builder;
		}

		protected override void ShowCard(OwnedCardInfo info)
		{
			if (currentOwnedCardId.HasValue && currentOwnedCardId.Value == info.id)
			{
				return;
			}

			currentOwnedCardId = info.id;
			base.ShowCard(info);

			CardBuilder.BottomText.text = info.Level.ToString();
			if (hpText != null)
			{
				// Thousands separators are added, so 12345 is shown as 12,345.
				hpText.text = "{0:#,0}".Fmt(info.HP);
			}
			if (attackText != null)
			{
				attackText.text = "{0:#,0}".Fmt(info.Attack);
			}
			if (speedText != null)
			{
				speedText.text = "{0:#,0}".Fmt(info.Speed);
			}

			// The name is set only when both the card data and its hero data exist; otherwise the
			// previous name stays.
			info.CardData.FlatMap((cardData) => cardData.HeroData).Foreach((heroData) =>
			{
				if (nameText != null)
				{
					nameText.text = heroData.mainName;
				}
			});

			if (parameterBuilder != null)
			{
				parameterBuilder.SetOwnedCardId(info.id);
			}
		}

		protected override void HideCard()
		{
			if (currentOwnedCardId.HasValue && currentOwnedCardId.Value == OwnedCardInfo.UndefinedId)
			{
				return;
			}

			currentOwnedCardId = OwnedCardInfo.UndefinedId;
			base.HideCard();
			nameText.text = String.Empty;
			if (hpText != null)
			{
				hpText.text = "？？？？";
			}
			if (attackText != null)
			{
				attackText.text = "？？？？";
			}
			if (speedText != null)
			{
				speedText.text = "？？？？";
			}

			if (parameterBuilder != null)
			{
				parameterBuilder.SetUndefined();
			}
		}
	}
}
