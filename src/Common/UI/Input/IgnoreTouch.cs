/*
 * A Button whose raycast filter always returns false, so pointer raycasts never land on it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.Input
{
	// クリック無効
	public class IgnoreTouch : Button, ICanvasRaycastFilter
	{
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) 
		{
			return false;
		}
	}
}
