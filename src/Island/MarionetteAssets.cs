/*
 * Loads the entering and exiting effect prefabs from asset bundles into a dictionary keyed by path
 * and serves them to callers afterwards. Prepare must be run to completion first. Until the
 * matching load has finished, the effect properties only read the dictionary and return null with
 * an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI;
using AssetFileLoaders;

namespace Belretec.Island
{
	/// <summary>
	/// ステージにいるマリオネットが使うアセット。
    /// Islandでしか使わない。
	/// </summary>
	public class MarionetteAssets : IslandSingletonMonoBehaviour<MarionetteAssets>
    {
		private const string MarionetteEffectDirPath = "Island/Marionette/";
        private const string EnteringEffectPath = MarionetteEffectDirPath + "EnteringEffect";
        /// <summary>
        /// Filled only by LoadEffect callbacks; each path is added at most once.
        /// </summary>
        private Dictionary<string, GameObject> loadedEffects = new Dictionary<string, GameObject>();
        public GameObject EnteringEffect {
            get {
                return GetEffect(EnteringEffectPath);
            }
        }

        private const string ExitingEffectPath = MarionetteEffectDirPath + "ExitingEffect";
        public GameObject ExitingEffect {
            get {
                return GetEffect(ExitingEffectPath);
            }
        }

        private GameObject GetEffect(string path)
        {
            GameObject obj;
            if (loadedEffects.TryGetValue(path, out obj)) {
                return obj;
            }
            Debug.LogError("has not loaded asset bundle: " + path);
            return null;
        }

        /// <summary>
        /// Returns the loader's coroutine without starting it. The callback stores the loaded
        /// object, and leaves the dictionary untouched on a failed load or a repeated path.
        /// </summary>
        private IEnumerator LoadEffect(string path)
        {
            return AssetDownloadManager.Instance.LoadAsync<GameObject>(
                path, (obj) => {
                    if (obj.IsEmpty) {
                        Debug.LogError("cannot load asset bundle: " + path);
                        return;
                    }
                    if (loadedEffects.ContainsKey(path)) {
                        Debug.LogError(
                            "has already loaded asset bundle: " + path);
                        return;
                    }
                    loadedEffects.Add(path, obj.Get());
                }
            );
        }

        public IEnumerator Prepare()
        {
            var runner = CoroutineRunner.Instance;
            // Yields on the runner's parallel start of both loads; callers should yield on Prepare
            // before reading EnteringEffect or ExitingEffect.
            yield return runner.SafeStartCoroutinesParallel(
                new List<IEnumerator>() {
                    LoadEffect(EnteringEffectPath),
                    LoadEffect(ExitingEffectPath),
                }, null
            );
        }
    }
}
