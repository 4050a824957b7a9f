/*
 * League icon prefab with a title child that LeaguePlate reparents, and a helper that scales its
 * images to fit a target rect.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.User
{
	public class LeaguePlateIcon : MonoBehaviour
	{
		public RectTransform title;

		public void EnableTitle()
		{
			title.gameObject.SetActive(true);
		}
		
		public void FitToParent(RectTransform rectTransform)
		{
			var images = GetComponentsInChildren<Image>();
			
			// Extents come from each image's own rect, not from its position; with no Image
			// children, Max throws.
			float maxWidth = images.Select(i => i.rectTransform.rect.xMax).Max() 
			                 - images.Select(i => i.rectTransform.rect.xMin).Min();
			float maxHeight = images.Select(i => i.rectTransform.rect.yMax).Max() 
			                  - images.Select(i => i.rectTransform.rect.yMin).Min();

			// The larger of the two ratios makes both sides fit: 200 by 100 content in a 100 by
			// 100 rect gives 2, halving sizes and positions. A zero-size target leaves everything
			// unchanged.
			var ratio = Math.Abs(rectTransform.rect.width) < Single.Epsilon
			|| Math.Abs(rectTransform.rect.height) < Single.Epsilon
				? 1
				: Mathf.Max(maxWidth / rectTransform.rect.width, maxHeight / rectTransform.rect.height);
			
			foreach (var image in images)
			{
				image.rectTransform.sizeDelta = image.rectTransform.sizeDelta / ratio;
				image.rectTransform.anchoredPosition = image.rectTransform.anchoredPosition/ ratio;
			}
		}
	}
}
