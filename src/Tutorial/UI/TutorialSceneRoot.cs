/*
 * Opens the tutorial talk canvas for this scene's serialized scenario.
 */
using UnityEngine;

namespace Belretec.Tutorial.UI
{
	public class TutorialSceneRoot : MonoBehaviour
	{
		[SerializeField]
		long ScenarioID;

		void Start()
		{
			TutorialTalkUI.OpenCanvas(ScenarioID, gameObject.scene);
		}
	}
}
