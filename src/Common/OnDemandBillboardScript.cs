/*
 * Keeps this object's rotation equal to the main camera's and updates it only when the camera's
 * TransformChangeReporter raises TransformChanged, not every frame. The handler is subscribed on
 * enable, applied once at once, and removed on disable. If there is no main camera, or the camera
 * has no reporter, nothing happens.
 */
using UnityEngine;

namespace Belretec.Common
{
    /// <summary>
	/// このコンポーネントを指定したオブジェクトは、カメラ変換イベントを受け取りビルボードになります。
    /// 正面からは、見えない方向から見ているように構わず手前を向きます。
	/// </summary>
	public class OnDemandBillboardScript : MonoBehaviour
	{
        TransformChangeReporter transformChangeReporter;

        void OnEnable()
        {
            if (Camera.main != null)
            {
                this.transformChangeReporter = Camera.main.GetComponent<TransformChangeReporter>();
            }
            if (this.transformChangeReporter != null)
            {
                this.transformChangeReporter.TransformChanged += OnTransformChanged;

                // 一回更新
                OnTransformChanged(this, new System.EventArgs());
            }
        }

        void OnDisable()
        {
            if (this.transformChangeReporter != null)
            {
                this.transformChangeReporter.TransformChanged -= OnTransformChanged;
            }

            // Clearing the reference makes the next OnEnable look the camera up again.
            this.transformChangeReporter = null;
        }

        private void OnTransformChanged(object sender, System.EventArgs e)
        {
            transform.rotation = transformChangeReporter.transform.rotation;
        }
    }
}
