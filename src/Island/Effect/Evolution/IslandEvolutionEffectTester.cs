/*
 * Standalone test entry for the evolution scene. Awake hides the root object. Start loads the
 * singleton scene and waits for it, then initialises scene transition and networking. It then
 * pushes the evolution scene with a fixed argument, one tile id evolving into the same id at
 * default coordinates, and unloads its own scene.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Island;
using Belretec.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island.Effect.Evolution
{
    public class IslandEvolutionEffectTester : MonoBehaviour
    {
        [SerializeField] private GameObject rootObj;
        
        private void Awake()
        {
            rootObj.SetActive(false);
        }
        
        private IEnumerator Start()
        {
            yield return StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());
            // Registers this scene by name as the current one before anything is pushed.
            SceneTransitionManager.Instance.Init(ScenePath.Create(gameObject.scene.name));
            NetworkMaster.Instance.Init();
            var arg = new IslandEvolutionEffectArgument(
                new EvolvingTile(
                    new TileBlock(new PositionedTile(601, default(HexagonalCoordinates))),
                    new TileBlock(new PositionedTile(601, default(HexagonalCoordinates)))
                ));

            SceneTransitionManager.Instance.PushScene(ScenePath.IslandEvolution,
                NowLoadingFadeScreen.OpenNowLoadingScreen(true), arg);
            SceneManager.UnloadScene(gameObject.scene.name);
        }
    }
}
