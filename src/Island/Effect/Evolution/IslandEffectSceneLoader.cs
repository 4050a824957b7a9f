/*
 * Entry point for the evolution effect scene: Start has the starter load, and StartScene later
 * runs the starter's Init coroutine.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island.Effect.Evolution
{
    public class IslandEffectSceneLoader : MonoBehaviour, ISceneStarter
    {
        [SerializeField]
        private IslandEvolutionEffectStarter starter;

        public Scene Scene => gameObject.scene;

        private void Start()
        {
            starter.Load();
        }

        public void StartScene()
        {
            StartCoroutine(starter.Init());
        }
    }
}
