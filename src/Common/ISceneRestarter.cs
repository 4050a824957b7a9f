/*
 * Scene controller that can pause its Scene with a callback for restart, and then restart it.
 */
using System;
using UnityEngine.SceneManagement;

namespace Belretec.Common
{
	public interface ISceneRestarter
	{
		Scene Scene { get; }

		void PauseScene(Action onRestart);

		void RestartScene();
	}
}
