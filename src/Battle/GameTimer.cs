/*
 * Each time it is enabled, writes the time since the level loaded as minutes and two-digit
 * seconds, so 125.7 seconds shows "2m 05s"; the text does not update while it stays enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
	public class GameTimer : MonoBehaviour
	{
		public Text theText;

		void OnEnable()
		{
			var time = Time.timeSinceLevelLoad;
			theText.text = "{0:#0}m {1:00}s".Fmt(Mathf.FloorToInt(time / 60.0f), Mathf.FloorToInt(time % 60.0f)) ;
		}
	}
}
