/*
 * Clones the inspector-assigned push effect prefab and returns a new instance on each PushEffect
 * call.
 */
namespace Belretec.Battle.Tutorial{
	using UnityEngine;

public class TutorialFactory : MonoBehaviour {
    public GameObject pushEffectPrefab;

    private T Create<T>(T prefab) where T : Object {
        return Instantiate(prefab);
    }

    public GameObject PushEffect() {
        var pushEffect = Create(pushEffectPrefab);
        return pushEffect;
    }
}
}
