/*
 * Creates a league icon builder under a parent, using the resident prefab already held in memory
 * when present and otherwise loading it by path with a warning.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.User
{
	public class UserUIInstantiater : PrefabInstantiater
	{
		public const string UIPrefabDir = "Prefabs/User/";

		private static string leagueIconPrefabPath = UIPrefabDir + "League/LeagueIcon";

		public static LeagueIconBuilder LeagueIcon(Transform parent)
		{
			if (ResidentPrefabs.Instance != null && ResidentPrefabs.Instance.LeagueIconPrefab != null)
			{
				return CreateByComponent<LeagueIconBuilder>(ResidentPrefabs.Instance.LeagueIconPrefab,
					parent);
			}
			
			Debug.LogWarning("load and build league icon. cannot find league plate assets");
			return Create<LeagueIconBuilder>(leagueIconPrefabPath, parent);
		}
	}
}
