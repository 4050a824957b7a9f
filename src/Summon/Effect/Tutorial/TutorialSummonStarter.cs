/*
 * Runs the tutorial summon effect as a coroutine on the shared coroutine runner. It first checks
 * that a scene argument exists, then loads the effect prefab and places it under the given parent.
 * Next it sets the effect up with the hall meshes, plays it, opens the talk canvas once the effect
 * finishes, and finally moves the tutorial on to the battle. A missing scene argument, a prefab
 * that fails to load, or an effect without its root component skips the effect and goes straight
 * to the battle tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Tutorial;
using AssetFileLoaders;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Summon.Effect.Tutorial
{
    public class TutorialSummonStarter
    {
        MeshRenderer       hallMesh;
        MeshRenderer       innerPlateMesh;
        Transform          effectParentTransform;
        const string EffectPrefabPath = "Summon/Effects/AnimationRoot";

        /// <summary>
        /// Copies the meshes and parent into a fresh instance so the coroutine and its callbacks
        /// can reach them, then starts the sequence and returns at once.
        /// </summary>
        public static void StartTutorialEffect(
            MeshRenderer hallMesh, MeshRenderer innerPlateMesh, Transform effectParentTransform, Scene scene, TutorialSummon arg)
        {
            var starter = new TutorialSummonStarter();
            starter.hallMesh = hallMesh;
            starter.innerPlateMesh = innerPlateMesh;
            starter.effectParentTransform = effectParentTransform;
            CoroutineRunner.Instance.SafeStartCoroutine(starter.StartTutorialEffect(scene, arg));
        }

        IEnumerator StartTutorialEffect(Scene scene, TutorialSummon arg)
        {
            // Only the presence of the current scene argument is checked here; the values used
            // later all come from arg.
            var argOpt = SceneTransitionManager.Instance.GetCurrentSceneArg<TutorialSummon>();
            if (argOpt.IsEmpty)
            {
                Debug.LogError("cannot get scene argument {0}".Fmt(typeof(TutorialSummon).Name));
                // Without a scene argument the battle tutorial is started and the coroutine stops,
                // so the effect is not loaded.
                NextTutorial(arg.firstCaptain);
                yield break;
            }

            // root stays null unless the load callback passes every check, and the null test after
            // the load relies on that.
            SummonEffectRoot root = null;
            // The yield waits on the loading coroutine, so the callback has already run, or never
            // will, before root is tested.
            yield return CoroutineRunner.Instance.SafeStartCoroutine(AssetDownloadManager.Instance.LoadAsync<GameObject>(EffectPrefabPath, prefabOpt =>
            {
                if (prefabOpt.IsEmpty)
                {
                    Debug.LogError("cannot load summon effect prefab: {0}".Fmt(EffectPrefabPath));
                    return;
                }

                var rootObject = UnityEngine.Object.Instantiate(prefabOpt.Value);
                if (rootObject == null)
                {
                    Debug.LogError("cannot instantiate summon effect prefab");
                    return;
                }
                
                
                // Passing false keeps the prefab's local values instead of its world position, and
                // zeroing the position then puts the effect on the parent's origin.
                rootObject.transform.SetParent(effectParentTransform, false);
                rootObject.transform.localPosition = Vector3.zero;

                root = rootObject.GetComponent<SummonEffectRoot>();
                if (null == root)
                {
                    Debug.LogError("cannot get component {0}".Fmt(typeof(SummonEffectRoot).Name));
                    return;
                }
                
                Debug.Log("success load summon effect");
            }));

            // Any failure inside the load callback ends up here and falls through to the battle
            // tutorial.
            if (null == root)
            {
                NextTutorial(arg.firstCaptain);
                yield break;
            }
            
            // The hall textures are switched before Init receives the meshes, and Init gets an
            // empty id list.
            HallTextureChanger.ChangeRare(hallMesh, innerPlateMesh);
            root.Init(hallMesh, innerPlateMesh, new List<long>());
            // The skip button is hidden, so the tutorial effect cannot be skipped.
            root.ui.HideSkip();
            // Waits for the response data to load into the effect before the summon BGM starts.
            yield return CoroutineRunner.Instance.SafeStartCoroutine(root.LoadTutorial(arg.drawGachaResponseDummyInfo));
            BGMConst.Summon.Play();

            // The loading screen closes only after all loading is done, and Play starts only after
            // it has closed.
            yield return CoroutineRunner.Instance.SafeStartCoroutine(SceneTransitionManager.Instance.CompleteAndCloseLoadingCR());
            root.Play(() => { OnFinishVoice(scene, arg); });
        }

        void OnFinishVoice(Scene scene, TutorialSummon arg)
        {
            Debug.Log("Finish voice");

            // The battle tutorial starts only after the talk canvas calls back.
            TutorialSummonTalkUI.OpenCanvas(scene, () => { NextTutorial(arg.firstCaptain); });
        }

        void NextTutorial(FirstCaptain firstCaptain)
        {
            // The stored state becomes TutorialBattle before the battle tutorial is started.
            TutorialStatusStorage.Instance.UpdateState(TutorialState.TutorialBattle);
            
            // チュートリアルバトルへ行く
            TutorialProgressController.Instance.StartBattleTutorial(firstCaptain);
        }
    }
}
