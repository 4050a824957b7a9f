/*
 * Event-system raycaster that reports a hit on its own GameObject for every pointer query,
 * wherever the pointer is. The sibling Canvas's plane distance and sorting values rank that hit
 * against other raycasters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI.Input
{
	[RequireComponent(typeof(Canvas))]
	public class ForceRaycaster : BaseRaycaster
	{
		public override Camera eventCamera { get { return null; } }

		private Canvas canvas;

		protected ForceRaycaster()
		{
		}

		/// <summary>
		/// Falls back to GetComponent while the cached field is still null, for example if Raycast
		/// runs before Awake.
		/// </summary>
		private Canvas Canvas
		{
			get
			{
				if(this.canvas != null)
				{
					return this.canvas;
				}

				this.canvas = GetComponent<Canvas>();

				return this.canvas;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			this.canvas = GetComponent<Canvas>();
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var result = new RaycastResult
			{
				distance = Canvas.planeDistance,
				sortingLayer = Canvas.sortingLayerID,
				sortingOrder = Canvas.sortingOrder,
				gameObject = gameObject,
				index = 0,
				module = this
			};

			resultAppendList.Add(result);
		}
	}
}
