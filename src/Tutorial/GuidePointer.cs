/*
 * A tutorial pointer that shows the user where to go next. It is created from a prefab loaded from
 * Resources, and its Animator's integer parameter selects which kind of guide it shows.
 */
using UnityEngine;

namespace Belretec.Tutorial
{
    /// <summary>
    /// ユーザーに進行方向を教えるUI。
    /// </summary>
    public class GuidePointer : MonoBehaviour
    {
        private const string TypeParameterName = "GuideType";
        private const string PrefabPath = "Prefabs/Home/Tutorial/GuidePointer";

        [SerializeField]
        private Animator animator;

        /// <summary>
        /// Returns null and logs an error when the prefab cannot be loaded or instantiated. The new
        /// instance is placed at the scene root.
        /// </summary>
        public static GuidePointer Create()
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            if (prefab == null)
            {
                Debug.LogError("not found GuidePointer {0}".Fmt(PrefabPath));
                return null;
            }

            var instance = Object.Instantiate(prefab);
            if (instance == null)
            {
                Debug.LogError("cannot instantiate GuidePointer prefab");
                return null;
            }

            // This is also null if the prefab has no GuidePointer component.
            return instance.GetComponent<GuidePointer>();
        }

        /// <summary>
        /// ガイドポインターのインスタンスを生成し、指定したタイプのガイドを表示する。
        /// </summary>
        /// <param name="type">表示したいタイプ</param>
        /// <returns>ガイドポインター</returns>
        public static GuidePointer Create(GuidePointerType type)
        {
            var guide = Create();

            // SetType is skipped when creation fails, so callers get null rather than an
            // exception.
            if (guide != null)
            {
                guide.SetType(type);
            }

            return guide;
        }

        /// <summary>
        /// このガイドの種類を変更し、表示しているガイドの表示を変更します。
        /// </summary>
        /// <param name="type">表示したいタイプ</param>
        public void SetType(GuidePointerType type)
        {
            // The enum's integer value is written to the Animator's GuideType parameter, so the
            // controller's transitions must expect those same numbers.
            animator.SetInteger(TypeParameterName, (int)type);
        }
    }
}
