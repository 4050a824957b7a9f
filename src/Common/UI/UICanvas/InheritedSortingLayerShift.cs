using Belretec.Common.UI.OrderShift;
using UnityEngine;

namespace Belretec.Common.UI.UICanvas
{
	public class InheritedSortingLayerShift : MonoBehaviour
	{
		/// <summary>
		/// 重ねる順番から親よりいくつ大きくするか
		/// </summary>
		[SerializeField]
		private int increment = 0;

		[SerializeField]
		private bool runOnStart = true;

		[SerializeField]
		private bool isOverrideLayerName = false;

		private Canvas mainCanvas;

		protected void Start()
		{
			if ( runOnStart )
			{
				Shift();
			}
		}

		/// <summary>
		/// 親のレイヤー名、レイヤー順に従ってレイヤー名、レイヤー順をインクリメントする
		/// </summary>
		public void Shift()
		{
			Canvas parentCanvas = GetParentCanvas( gameObject );

			if ( parentCanvas != null )
			{
				// With the parent canvas at order 10, increment 2 and a ReorderShift of 1, both
				// this renderer and canvas get 13.
				int shift = parentCanvas.sortingOrder + increment;

				Canvas myCanvas = GetComponent<Canvas>();
				Renderer myRenderer = GetComponent<Renderer>();
				ReorderShift reorderShift = GetComponent<ReorderShift>();
				shift += reorderShift == null ? 0 : reorderShift.shift;

				if ( myRenderer != null )
				{
					myRenderer.sortingOrder = shift;
					if ( isOverrideLayerName )
					{
						myRenderer.sortingLayerName = parentCanvas.sortingLayerName;
					}
				}

				if ( myCanvas != null )
				{
					myCanvas.sortingOrder = shift;
					if ( isOverrideLayerName )
					{
						myCanvas.sortingLayerName = parentCanvas.sortingLayerName;
					}
				}
			}
			else
			{
				Debug.Log( "InheritedSortingLayerShift: canvas not found" );
			}
		}

		private Canvas GetParentCanvas( GameObject panel )
		{
			// GetComponentInParent also checks the object it is called on first, so the search starts
			// from the parent to keep a Canvas on this same object from being found as its own parent.
			Transform parent = panel.transform.parent;
			return parent == null ? null : parent.GetComponentInParent<Canvas>();
		}
	}
}
