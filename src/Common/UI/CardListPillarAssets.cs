/*
 * Instance finds the shared holder of the three pillar prefabs in a fixed order: the cached static
 * field, then a copy already in a loaded scene, then a new copy of the Resources prefab. Whatever
 * it finds is kept in the static field, so later calls return it without searching again.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// The prefabs of the pillars beside card lists and of their top and bottom bars. When no
    /// loaded scene holds them they are loaded from Resources into the singletons' scene.
    /// </summary>
    public class CardListPillarAssets : MonoBehaviour
    {
        private const string PrefabPath = "Prefabs/Common/UI/CardListPillarAssets";

        private static CardListPillarAssets instance;

        [SerializeField]
        private RectTransform cardListPillarPrefab;

        [SerializeField]
        private RectTransform pillarTopBarPrefab;

        [SerializeField]
        private RectTransform pillarBottomBarPrefab;

        public RectTransform CardListPillarPrefab
        {
            get { return cardListPillarPrefab; }
        }

        public RectTransform PillarTopBarPrefab
        {
            get { return pillarTopBarPrefab; }
        }

        public RectTransform PillarBottomBarPrefab
        {
            get { return pillarBottomBarPrefab; }
        }

        public static CardListPillarAssets Instance
        {
            get
            {
                // Unity's overloaded != treats a destroyed copy as null, so a destroyed holder is
                // looked up again.
                if (instance != null)
                {
                    return instance;
                }
                instance = FindObjectOfType<CardListPillarAssets>();
                if (instance != null)
                {
                    return instance;
                }
                // When Resources has no such prefab, instance stays null and Instance returns
                // null; the next call searches again.
                var prefab = Resources.Load<CardListPillarAssets>(PrefabPath);
                if (prefab != null)
                {
                    instance = Instantiate(prefab);
                    // Instantiate puts the copy in the active scene, so it is moved into the scene
                    // that ScenePath.IndependentSingletonMonoBehaviours names.
                    UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(instance.gameObject, ScenePath.IndependentSingletonMonoBehaviours.GetScene());
                }
                return instance;
            }
        }
    }
}
