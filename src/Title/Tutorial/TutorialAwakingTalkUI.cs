/*
 * Opens the awaking talk canvas from the Tutorial directory and runs its TutorialAwakingTalkRoot
 * talk to the end; Begin finishes at once when no root is attached, and OnSystemBack always
 * returns false.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Title.Tutorial
{
	public class TutorialAwakingTalkUI : UICanvasBehaviour
	{
		private static readonly string Dir = "Tutorial";

		public static TutorialAwakingTalkUI Open(UnityEngine.SceneManagement.Scene scene)
		{
			return CanvasStack.GetInstance(scene).OpenCanvasByDirName<TutorialAwakingTalkUI>(Dir);
		}

		public IEnumerator Begin()
		{
			TutorialAwakingTalkRoot root = GetComponent<TutorialAwakingTalkRoot>();
			if (root != null)
			{
				yield return StartCoroutine(root.StartTalk());
			}
		}

		public override bool OnSystemBack()
		{
			return false;
		}
	}
}
