/*
 * Shows one bench slot in the formation detail window. The first Build call loads frame sprites
 * from the color data for the slot index and creates a thumbnail card under cardParentTransform.
 * Every call then shows or hides the card, depending on whether an owned card was given.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Belretec.Card.UI.FormationDetail
{
	public class FormationDetailBenchItem : MonoBehaviour
	{
		[SerializeField] private Image noBrowseableImage;
		[SerializeField] private Image frameImage;
        
		[SerializeField] private RectTransform cardParentTransform;

		[SerializeField] private SingleTouchEventTrigger singleTouchEventTrigger;
		
		private ThumbnailCardBuilder builder = null;
		
		public void Build(int index, OwnedCardInfo ownedCardInfo)
		{
			// Setup happens only once, so the colors always come from the index given on the first
			// successful Build.
			if (builder == null)
			{
				var optionColorData = BaseStorage<ColorStorage, ColorData>.Instance.GetColorData(index);
				// Without color data the method returns before creating the builder and before
				// showing or hiding anything. builder stays null, so the next Build retries the
				// setup.
				if (optionColorData.IsEmpty)
				{
					Debug.Log($"not found color {index}");
					return;
				}
				var colorData = optionColorData.Get();
			
				frameImage.sprite = Resources.Load<Sprite>(colorData.DeckSelectFrameImagePath);
				noBrowseableImage.sprite = Resources.Load<Sprite>(colorData.DeckSelectNoBrowseableImagePath);
			
				builder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(cardParentTransform);
				builder.SetBottomBandEnabled(true);
				builder.HeadText.text = "Lv";
			}

			if (ownedCardInfo == null) 
			{
				Hide();
			}
			else 
			{
				Show(ownedCardInfo);
			}
		}

		private void Show(OwnedCardInfo ownedCardInfo)
		{
			cardParentTransform.gameObject.SetActive(true);
            
			builder.SetThumbnailByCardId(ownedCardInfo.cardId);
			builder.BottomText.text = ownedCardInfo.Level.ToString();
            
			// The thumbnail is built on the next frame through CoroutineRunner, not immediately.
			CoroutineRunner.Instance.SafeDoOnNextFrame(builder.Build);

			// Old listeners are removed first so that repeated Builds do not stack long-press
			// handlers for earlier cards.
			singleTouchEventTrigger.onLongPress.RemoveAllListeners();
			singleTouchEventTrigger.onLongPress.AddListener(() =>
			{
				// The card detail opens as usable only when the owned card id is valid; the check
				// runs at press time.
				var isUsable = OwnedCardInfo.IsValidId(ownedCardInfo.id);
				CardDetailUI.OpenByOwnedCardInfo(ownedCardInfo, gameObject.scene, isUsable);
				SoundConst.OKSEPath.Play();
			});
		}

		private void Hide()
		{
			cardParentTransform.gameObject.SetActive(false);
            
			singleTouchEventTrigger.onLongPress.RemoveAllListeners();
		}
	}
}
