/*
 * Connects a child TouchResponder's clicks to the controller's Skip and sequences scene start. The
 * sequence waits for the controller to stop loading, plays BGM, lets the scene transition manager
 * close the loading screen, and then starts the animation. A subclass must call Init and start
 * PlayAfterLoading itself, and PlayBGM and OnCloseLoading are its hooks.
 */
using System.Collections;

namespace Belretec.Common.Effect
{
    /// <summary>
    /// エフェクトシーンのルートに配置して、
    /// 以下の規定通りにコンポーネント配置しておくと接続してくれます
    /// AnimatorController(child)
    /// TouchResponder(child)
    /// </summary>
    public class EffectRoot<Controller> : UnityEngine.MonoBehaviour
        where Controller : AnimatorController
    {
        [UnityEngine.SerializeField]
        protected Controller animatorController;
        [UnityEngine.SerializeField]
        private TouchResponder touchResponder;

        /// <summary>
        /// 初期化
        /// </summary>
        protected virtual void Init()
        {
            touchResponder.onClick += animatorController.Skip;
        }

        protected IEnumerator PlayAfterLoading()
        {
            // ロード終わるまで待つ
            do
            {
                // The do-while always yields at least one frame before checking IsLoading, unlike
                // the controller's own PlayAfterLoading.
                yield return null;
            } while (animatorController.IsLoading());

            // BGM再生
            PlayBGM(() =>
            {
                // コリジョン解除できるように
                StartCoroutine(SceneTransitionManager.Instance.CompleteAndCloseLoadingCR(
                    () =>
                    {
                        OnCloseLoading();
                        // Play checks IsLoading again, which has just returned false, so it
                        // normally triggers straight away.
                        animatorController.Play();
                    }));
            });
        }

        /// <summary>
        /// The default runs the callback at once; an override must call it, or the loading screen
        /// never closes and the animation never plays.
        /// </summary>
        protected virtual void PlayBGM(System.Action callback)
        {
            callback.SafeCall();
        }
        protected virtual void OnCloseLoading() { }
    }
}
