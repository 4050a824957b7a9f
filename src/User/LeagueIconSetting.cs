/*
 * Asset holding the league plate icon prefabs, chosen by league id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.User
{
	public class LeagueIconSetting : ScriptableObject
	{
		[SerializeField] public List<LeaguePlateIcon> iconPrefabs;
		
	}
}
