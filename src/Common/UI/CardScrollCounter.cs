/*
 * Shows how many cards the user owns against their card limit: on start it waits for both caches
 * to refresh in turn, then writes the counter text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Belretec.Common.Cache;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.UI {
	public class CardScrollCounter : MonoBehaviour {
		public Text counter;

		IEnumerator Start () {
			yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
				OwnedCardsCache.Instance.UpdateCacheRequest(),
				UserInfoCache.Instance.UpdateCacheRequest()
			));

			UpdateCounter();
		} 

		public void UpdateCounter() {
			var oCards = OwnedCardsCache.Instance.SafeGetAll();
			var user = UserInfoCache.Instance.SafeGet();

			// If either cache holds no value, the previous text stays as it is.
			if(oCards.IsEmpty || user.IsEmpty) {
				return;
			}

			// Each number gets thousands separators, so 1234 owned and a limit of 2000 show
			// "1,234/2,000".
			counter.text = "{0:#,0}/{1:#,0}".Fmt(oCards.Value.Count, user.Value.userInfo.maxOwnedCard);
		}
	}
}
