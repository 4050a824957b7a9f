/*
 * A MonoBehaviour holds a button's RectTransform, and a responder on start fetches that builder
 * from its own GameObject unless already assigned.
 */
using Belretec.Common.UI.Input.Single;
using UnityEngine;

namespace Belretec.Card.UI
{
	public class CardButtonBuilder : MonoBehaviour
	{
		public RectTransform buttonRectTransform;
	}

	public class CardButtonResponder<TBuilder> : EventResponder where TBuilder : CardButtonBuilder
	{
		protected TBuilder builder;

		protected override void DoStart()
		{
			base.DoStart();

			if(builder == null)
			{
				builder = GetComponent<TBuilder>();
			}
		}
	}
}
