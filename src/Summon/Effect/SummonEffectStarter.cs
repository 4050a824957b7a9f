/*
 * Starts the summon effect scene. Start loads the effect prefab asynchronously. StartScene
 * restarts the rate display, then either hands off to the tutorial effect or waits for the prefab,
 * instantiates it and runs StartEffect. StartEffect reads the SummonResult scene argument, picks
 * the hall texture, loads the effect behind the loading screen, starts the music, closes the
 * loading screen and plays. It returns through BackScene when playback ends or any step fails.
 */
using System.Collections;
using UnityEngine;
using AssetFileLoaders;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.SceneTransition;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Summon.Effect.Tutorial;
using UnityEngine.SceneManagement;
using Elrezo;

namespace Belretec.Summon.Effect
{
    /// <summary>
    /// SummonEffectシーンの始まりに呼び出す処理を担当している
    /// </summary>
    public class SummonEffectStarter : MonoBehaviour, ISceneStarter
    {
        const string EffectPrefabPath = "Summon/Effects/AnimationRoot";

        [SerializeField]
        private Transform effectParentTransform;
        [SerializeField]
        private MeshRenderer hallMesh;
        [SerializeField]
        private MeshRenderer innerPlateMesh;
        private Option<GameObject> effectPrefab;
        private SummonEffectRoot effectRoot;

        /// <summary>
        /// Exposes the scene this object lives in, as ISceneStarter requires.
        /// </summary>
        public Scene Scene
        {
            get
            {
                return gameObject.scene;
            }
        }

        IEnumerator Start()
        {
            // effectPrefab stays null until this callback runs. An empty Option means the load
            // failed.
            yield return StartCoroutine(AssetDownloadManager.Instance.LoadAsync<GameObject>(EffectPrefabPath,
                prefabOpt =>
                {
                    effectPrefab = prefabOpt;
                }
            ));
        }

        /// <summary>
        /// シーンに必要なものを呼び出し、Effectを整える
        /// </summary>
        public void StartScene()
        {
            StartCoroutine(StartSceneCR());
        }

        private IEnumerator StartSceneCR()
        {
            // 提供割合表記を必ず更新する
            var restarter = GetComponent<SceneRestarterByActive>();
            // A missing restarter is logged but does not stop the scene.
            if (restarter != null)
            {
                restarter.RestartScene();
            }
            else
            {
                Debug.LogError("cannot find restarter");
            }

            // チュートリアル用の処理
            var tutorialArgOpt = SceneTransitionManager.Instance.GetCurrentSceneArg<TutorialSummon>();
            // The tutorial path never uses the loaded prefab. TutorialSummonStarter takes over and
            // this coroutine ends.
            if (tutorialArgOpt.IsDefined)
            {
                TutorialSummonStarter.StartTutorialEffect(hallMesh, innerPlateMesh, effectParentTransform, gameObject.scene, tutorialArgOpt.Value);
                yield break;
            }

            // 引数は通常演出用のリソースのためロードする
            while (effectPrefab == null)
            {
                yield return null;
            }

            // StartScene can run before the load in Start finishes, hence the wait above. A null
            // return here means BackScene was already requested.
            effectRoot = InstantiateSummonEffect(effectPrefab);
            yield return new WaitUntil(() => effectRoot != null);
            yield return StartCoroutine(StartEffect());
        }

        private IEnumerator StartEffect()
        {
            // A restart after the prefab failed to load has no effect to play, so it goes back.
            if (effectRoot == null)
            {
                BackScene();
                yield break;
            }

            var argOpt = SceneTransitionManager.Instance.GetCurrentSceneArg<SummonResult>();
            // Without a SummonResult argument there is nothing to play, so it logs the problem and
            // goes back.
            if (argOpt.IsEmpty)
            {
                Debug.LogError("cannot load {0}".Fmt(typeof(SummonResult).Name));
                BackScene();
                yield break;
            }

            var summonResult = argOpt.Value;

            // The texture is chosen before Init, which hands the same meshes to the colour
            // changers.
            SelectHallTexture(summonResult);

            effectRoot.Init(hallMesh, innerPlateMesh, summonResult.encycropediaBeforeDraw);
            // Loading completes while the loading screen is still up. The screen closes only once
            // the assets are ready and the music has started.
            yield return StartCoroutine(effectRoot.Load(argOpt.Value.drawGachaResponseInfo));
            ISoundPlayableExtension.Play(BGMConst.Summon);
            yield return StartCoroutine(SceneTransitionManager.Instance.CompleteAndCloseLoadingCR());
            effectRoot.Play(() =>
            {
                BackScene();
            });
        }

        private SummonEffectRoot InstantiateSummonEffect(Option<GameObject> effectPrefab)
        {
            // Each failure below logs an error, calls BackScene and returns null.
            if (effectPrefab.IsEmpty)
            {
                Debug.LogError("cannot load summon effect prefab: {0}".Fmt(EffectPrefabPath));
                BackScene();
                return null;
            }

            var effect = Instantiate(effectPrefab.Value);
            if (effect == null)
            {
                Debug.LogError("cannot instantiate summon effect prefab");
                BackScene();
                return null;
            }

            // Parented with its local coordinates kept, then moved to the parent's origin.
            effect.transform.SetParent(effectParentTransform, false);
            effect.transform.localPosition = Vector3.zero;
            var summonEffectRoot = effect.GetComponent<SummonEffectRoot>();
            if (summonEffectRoot == null)
            {
                Debug.LogError("cannot get component {0}".Fmt(typeof(SummonEffectRoot).Name));
                BackScene();
                return null;
            }

            Debug.Log("success load summon effect");
            return summonEffectRoot;
        }

        private void SelectHallTexture(SummonResult summonResult)
        {
            // For example, category 1 uses the normal hall, while category 2 or any other value
            // uses the rare one.
            if (summonResult.gachaCategoryId == 1L)
            {
                HallTextureChanger.ChangeNormal(hallMesh, innerPlateMesh);
            }
            else
            {
                HallTextureChanger.ChangeRare(hallMesh, innerPlateMesh);
            }
        }

        private void BackScene()
        {
            // An already open loading screen is reused for the swap. Otherwise a new one is
            // opened.
            LoadingScreen preserveScreen = SceneTransitionManager.Instance.LoadingScreen != null ?
                SceneTransitionManager.Instance.LoadingScreen :
                NowLoadingFadeScreen.OpenNowLoadingScreen(false);

            SceneTransitionManager.Instance.TwinSwapScene(preserveScreen, null, () =>
            {
                // The swap callback starts StartEffect again, so after a swap the effect reloads
                // from the current scene argument, or goes back when it never loaded.
                StartCoroutine(StartEffect());
            });
        }
    }
}
