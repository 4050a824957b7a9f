/*
 * Declares an empty generic base that combines the one-scene singleton base with the
 * independent-singleton interface.
 */
namespace Belretec.Common {
	using UnityEngine.SceneManagement;

	public abstract class IndependentSingletonMonoBehaviour<T> : OneSceneSingletonMonoBehaviour<T>, IIndependentSingletonMonoBehaviour where T : IndependentSingletonMonoBehaviour<T> {
	}
}
