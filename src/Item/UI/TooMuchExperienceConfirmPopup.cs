using System;
using Belretec.Common.UI;
using UnityEngine.SceneManagement;

namespace Belretec.Item.UI
{
	/// <summary>
	/// Asks again before an item use that gives more experience than the card can take.
	/// </summary>
	public static class TooMuchExperienceConfirmPopup
	{
		public static void Open(string title, string description, string message, long surplusExperience, Scene scene, Action onOk, Action onCancel)
		{
			CommonDialog.OpenDialog(CommonDialog.GetOkCancelPopUpParameterL(
				title + "\n" + description + "\n" + message + "\n余剰経験値 " + surplusExperience.ToString("#,0"),
				onOk,
				onCancel), scene);
		}
	}
}
