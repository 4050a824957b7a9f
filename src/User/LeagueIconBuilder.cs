/*
 * Builds a league plate icon from a player's rate, keeping one instance under the parent and
 * replacing it only when the prefab changes.
 */
using System;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.User
{
	public class LeagueIconBuilder : MonoBehaviour
	{
		[SerializeField]
		private RectTransform parent;

		[SerializeField]
		private LeagueIconSetting iconSetting;

		private int? currentIndex;
		private LeaguePlateIcon currentIcon;

		public LeaguePlateIcon Build(UserInfo userInfo)
		{
			return Build(userInfo.rate);
		}

		public LeaguePlateIcon Build(int rate)
		{
			// No league for the rate yields null and leaves the current icon in place.
			return LeagueStorage.Instance.GetLeagueDataOpt(rate).Match<LeagueData, LeaguePlateIcon>(
				league =>
				{
					// Ids beyond the prefab list clamp to its last entry: with 3 prefabs, league
					// id 5 gives index 3, slot 2.
					int index = (int)Math.Min(iconSetting.iconPrefabs.Count, league.id);

					if (currentIndex != null && currentIndex.Value == index)
					{
						return currentIcon;
					}

					if (currentIcon != null)
					{
						Destroy(currentIcon.gameObject);
					}

					LeaguePlateIcon obj = iconSetting.iconPrefabs[index - 1];
					currentIcon = Instantiate<LeaguePlateIcon>(obj);
					currentIcon.SetParent(parent);
					currentIcon.FitToParent(parent);
					currentIndex = index;

					return currentIcon;
				},
				() => null);
		}
	}
}
