/*
 * Closes the loading screen left over from the scene transition when the scene starts, and
 * ReturnIsland pushes the island scene behind a new loading fade screen.
 */
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using System.Collections;
using UnityEngine;

/// <summary>
/// Upgrade用のシーンルート
/// </summary>
namespace Belretec.Upgrade
{
	public class UpgradeSceneRoot : MonoBehaviour
	{
		private void Start()
		{
			StartCoroutine(CloseLoading());
		}

		/// <summary>
		/// ローディングを閉じる
		/// </summary>
		private IEnumerator CloseLoading()
		{
			// ロード中に生成されたローディング用GOの削除
			SceneTransitionManager.Instance.CompleteAndCloseLoading(null);

			yield return null;
		}

		/// <summary>
		/// 離島へ戻る
		/// </summary>
		public void ReturnIsland()
		{
			// OpenNowLoadingScreen(true) runs as an argument, so the loading screen opens before
			// PushScene is called; the other three arguments are null.
			SceneTransitionManager.Instance.PushScene(
				ScenePath.Island,
				NowLoadingFadeScreen.OpenNowLoadingScreen(true),
				null,
				null,
				null);
		}
	}
}
