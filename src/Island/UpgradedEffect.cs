/*
 * Winds down an upgrade effect and removes it. RunDestroyTimer stops every particle system on the
 * object and its children from looping, fires the animator's destroy trigger, and starts a
 * coroutine that destroys the GameObject once the animation reaches its end state and no collected
 * particle system is still alive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Island {
    /// <summary>
    /// タイルが拡張された際に発生するエフェクト
    /// </summary>
    public class UpgradedEffect : MonoBehaviour {
        /// <summary>
        /// エフェクトを破棄するために呼び出すトリガー名
        /// </summary>
        private const string TriggerName = "StartDestroy";

        /// <summary>
        /// アニメーションの終了名
        /// </summary>
        private const string EndStateName = "End";

        /// <summary>
        /// アニメーション
        /// </summary>
        [SerializeField]
        private Animator animator = null;

        /// <summary>
        /// 追従する親になるTransform
        /// </summary>
        [SerializeField]
        private FollowingTransform followingTransform = null;

        /// <summary>
        /// 追従する親になるTransform
        /// </summary>
        public FollowingTransform FollowingTransform {
            get {
                return this.followingTransform;
            }
        }

        /// <summary>
        /// エフェクトの削除を実行する
        /// </summary>
        public void RunDestroyTimer() {
            var effects = GetComponents<ParticleSystem>();
            var childrenEffects = GetComponentsInChildren<ParticleSystem>();
            var list = effects.Concat(childrenEffects).ToList();
            list.ForEach((effect) => {
                // Without this, a looping system never stops being alive and the wait below would
                // never finish.
                effect.loop = false;
            });
            this.animator.SetTrigger(TriggerName);
            StartCoroutine(this.WaitForEffectEnd(list));
        }

        /// <summary>
        /// エフェクトの終了を待って削除する
        /// </summary>
        private IEnumerator WaitForEffectEnd(List<ParticleSystem> effects) {
            // Polls once per frame until animator layer 0 is in the end state, then until every
            // collected system has died out.
            while (!this.animator.GetCurrentAnimatorStateInfo(0).IsName(EndStateName)) {
                yield return null;
            }

            while (!effects.All(effect => !effect.IsAlive())) {
                yield return null;
            }
            GameObject.Destroy(this.gameObject);
        }
    }
}
