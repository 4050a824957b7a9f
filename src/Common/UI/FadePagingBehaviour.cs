/*
 * Base for components that drive the FadePagingController on the same GameObject, which
 * RequireComponent adds if missing. Controller resolves it lazily, so subclasses can use it even
 * before Awake has cached it.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// FadePagingControllerの操作系を実装するめの基底クラス
    /// </summary>
    [RequireComponent(typeof(FadePagingController))]
    public abstract class FadePagingBehaviour : MonoBehaviour
    {
        private FadePagingController controller;
        public FadePagingController Controller
        {
            get
            {
                if (controller == null) {
                    controller = GetComponent<FadePagingController>();
                }

                return controller;
            }
        }

        protected virtual void Awake()
        {
            if (controller == null) {
                controller = GetComponent<FadePagingController>();
            }
        }
    }
}
