/*
 * Exposes a Scene and the call that starts it.
 */
using UnityEngine.SceneManagement;

namespace Belretec.Common
{
	public interface ISceneStarter
	{
		Scene Scene { get; }

		void StartScene();
	}
}
