/*
 * Holds references to the card part builder prefabs and hands them out through a lazily found
 * singleton. Instance first returns the cached object, then searches the loaded scenes, and only
 * then loads the prefab from Resources. In that last case it instantiates the prefab and moves the
 * copy into the independent singleton scene. Callers read the prefabs through the read-only
 * properties, whose serialized fields are set on the prefab in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Common;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI
{
    public class CardPartsBuilderPrefabs : MonoBehaviour
    {
        static CardPartsBuilderPrefabs instance;
        /// <summary>
        /// Resources path of the prefab loaded when no instance is found in any loaded scene.
        /// </summary>
        static string Path = "Prefabs/Card/UIParts/CardPartsBuilderPrefabs";

        public static CardPartsBuilderPrefabs Instance
        {
            get
            {
                if(instance != null)
                    return instance;

                // A copy already placed in a scene is reused rather than a second one being
                // loaded.
                instance = FindObjectOfType<CardPartsBuilderPrefabs>();
                if(instance != null)
                    return instance;

                Debug.Log("cannot find " + nameof(CardPartsBuilderPrefabs) + " from hierarchy");

                var original = Resources.Load<CardPartsBuilderPrefabs>(Path);
                if(original != null) 
                {
                    // A copy is instantiated rather than handing out the loaded asset itself. It
                    // is moved into the independent singleton scene instead of staying in the
                    // active scene. If the load fails, instance stays null and null is returned.
                    instance = Instantiate(original);
                    SceneManager.MoveGameObjectToScene(
                        instance.gameObject, ScenePath.IndependentSingletonMonoBehaviours.GetScene()
                    );
                }
                return instance;
            }
        }

        /// <summary>
        /// destoryされないはずだが、一応準備するメソッド
        /// </summary>
        public void Prepare()
        {
        }

        [SerializeField] private WholeCardBuilder wholeCardBuilderPrefab;
        public WholeCardBuilder WholeCardBuilderPrefab
        {
            get{ return wholeCardBuilderPrefab; }
        }

        [SerializeField] private FullWholeCardBuilder fullWholeCardBuilderPrefab;
        public FullWholeCardBuilder FullWholeCardBuilderPrefab
        {
            get{ return fullWholeCardBuilderPrefab; }
        }

        [SerializeField] private OwnedCardRarityPointBuilder rarityPointBuilderPrefab;
        public OwnedCardRarityPointBuilder RarityPointBuilderPrefab
        {
            get{ return rarityPointBuilderPrefab; }
        }
        [SerializeField] private OwnedCardLockBuilder ownedCardLockBuilderPrefab;
        public OwnedCardLockBuilder OwnedCardLockBuilderPrefab
        {
            get{ return ownedCardLockBuilderPrefab; }
        }

        [SerializeField] private ThickWholeCardBuilder thickWholeCardBuilderPrefab;
        public ThickWholeCardBuilder ThickWholeCardBuilderPrefab
        {
            get{ return thickWholeCardBuilderPrefab; }
        }

        [SerializeField] private ThickThumbnailBuilder thickThumbnailBuilderPrefab;
        public ThickThumbnailBuilder ThickThumbnailBuilderPrefab
        {
            get{ return thickThumbnailBuilderPrefab; }
        }

    }
}
