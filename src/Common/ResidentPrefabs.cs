/*
 * Holds inspector-assigned references to shared UI prefabs and exposes them read-only through a
 * lazily resolved singleton. Instance first reuses the cached object, then searches loaded scenes.
 * Only then does it instantiate the prefab at Path from Resources and move it into the
 * IndependentSingletonMonoBehaviours scene. If every step fails, callers get null.
 */
using UnityEngine;
using Belretec.Treasure.UI;
using Belretec.User;
using Belretec.Card.UI;
using Belretec.Common.UI;
using Belretec.Common.Storage;
using Elrezo;
using Belretec.Common.UI.SceneTransition;

namespace Belretec.Common
{
    public class ResidentPrefabs : MonoBehaviour
    {
        /// <summary>
        /// Resources-relative path, used only when no instance exists in the loaded hierarchy.
        /// </summary>
        static string Path = "Prefabs/Common/ResidentPrefabs";

        [SerializeField]
        private LeagueIconBuilder leagueIconPrefab;
        public LeagueIconBuilder LeagueIconPrefab
        {
            get { return leagueIconPrefab; }
        }

        [SerializeField]
        private NowLoadingFadeScreen nowLoadingFadeScreenPrefab;
        public NowLoadingFadeScreen NowLoadingFadeScreenPrefab
        {
            get { return nowLoadingFadeScreenPrefab; }
        }

        [SerializeField]
        private NowLoadingFadeScreen simpleNowLoadingFadeScreenPrefab;
        public NowLoadingFadeScreen SimpleNowLoadingFadeScreenPrefab
        {
            get { return simpleNowLoadingFadeScreenPrefab; }
        }

        [SerializeField]
        private Window windowPrefab;
        public Window WindowPrefab
        {
            get { return windowPrefab; }
        }

        [SerializeField]
        private MarblePlate marblePlatePrefab;
        public MarblePlate MarblePlatePrefab
        {
            get { return marblePlatePrefab; }
        }

        [SerializeField]
        private RectTransform paperWindowPrefab;
        public RectTransform PaperWindowPrefab
        {
            get { return paperWindowPrefab; }
        }

        [SerializeField]
        private RectTransform innerWindowPrefab;
        public RectTransform InnerWindowPrefab
        {
            get { return innerWindowPrefab; }
        }

        [SerializeField]
        private CornerDecoration cornerDecorationPrefab;
        public CornerDecoration CornerDecorationPrefab
        {
            get { return cornerDecorationPrefab; }
        }

        /// <summary>
        /// Unity's overloaded null check treats a destroyed instance as null, so a stale reference
        /// triggers a fresh lookup.
        /// </summary>
        private static ResidentPrefabs instance;
        public static ResidentPrefabs Instance
        {
            get
            {
                if (instance != null)
                {
                    return instance;
                }

                // FindObjectOfType only returns active objects, so an inactive ResidentPrefabs in
                // the hierarchy is not found here.
                instance = FindObjectOfType<ResidentPrefabs>();
                if (instance != null)
                {
                    return instance;
                }

                Debug.Log("cannot find " + typeof(ResidentPrefabs).Name + " from hierarchy");

                var prefab = Resources.Load<ResidentPrefabs>(Path);
                if (prefab != null)
                {
                    instance = Instantiate(prefab);
                    // The target scene is resolved by name, so it must already be loaded for the
                    // move to have a destination.
                    UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(instance.gameObject, ScenePath.IndependentSingletonMonoBehaviours.GetScene());
                }

                return instance;
            }
        }
    }
}
