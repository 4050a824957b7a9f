/*
 * Loads and sets up a battle's terrain. CreateCR asynchronously loads the field prefab from the
 * path in BattleFieldData, instantiates its BattleTerrain, applies its skybox, then hands the
 * instance to the callback. When that instance starts, its effect prefabs are spawned under root
 * only if the local frame-rate setting is Always60.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common.Storage;
using Belretec;
using Belretec.Settings;



namespace Belretec.Battle
{
    /// <summary>
    ///   バトルの地形を保持するコンポーネント
    ///   スカイボックスとエフェクトを設定する
    /// </summary>
    public class BattleTerrain
        :MonoBehaviour
    {
        public GameObject attackArea;

        public GameObject root;

        public Material skybox;

        public Color touchableTileColor = Color.white;
        public Color untouchableTileColor = Color.gray;

        [Serializable]
        public class SquareColors
        {
            public Sprite selfLight;
            public Sprite selfDark;

            public Sprite opponentLight;
            public Sprite opponentDark;
        }

        public SquareColors tileSprites;

        public List<GameObject> effects;

        public static IEnumerator CreateCR(BattleFieldData fieldData, Action<BattleTerrain> callback)
        {
            var task = AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<GameObject>(fieldData.BattleFieldTerrainFullPath, (fieldPrefabOption) =>
            {
                // If the load yields no prefab, the callback is never invoked, so a caller waiting
                // on it gets no result.
                if (fieldPrefabOption.IsDefined)
                {
                    var field = GameObject.Instantiate(fieldPrefabOption.Get().GetComponent<BattleTerrain>());
                    field.SetSkybox();
                    callback.Invoke(field);
                }
            });
            return task;
        }

        void Start()
        {
            if(LocalSetting.FrameRate == FrameRate.Always60)
            {
                SetEffects();
            }
        }

        public void SetSkybox()
        {
            // A null skybox leaves the scene's current skybox in place.
            if(skybox != null)
            {
                RenderSettings.skybox = skybox;
            }
        }

        public void SetEffects()
        {
            if (effects != null)
            {
                foreach (var effect in effects)
                {
                    var go = Instantiate(effect);
                    // SetParent keeps world position by default, so each effect keeps the spot it
                    // was instantiated at rather than taking an offset from root.
                    go.transform.SetParent(root.transform);
                }
            }
        }
    }
}
