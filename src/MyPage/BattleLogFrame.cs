/*
 * Gives read-only access, through properties, to a serialized frame image and a parent for the
 * card thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.MyPage
{
	public class BattleLogFrame : MonoBehaviour
	{
		[SerializeField]
		private Image frameImage = default;
		[SerializeField]
		private RectTransform thumbnailParent = default;

		public Image FrameImage
		{
			get { return frameImage; }
		}

		public RectTransform ThumbnailParent
		{
			get { return thumbnailParent; }
		}
	}
}
