/*
 * Shows one flame particle system at a time out of a per-color set and tints a separately supplied
 * inner-plate material's blink color to match. SetColor swaps at once, while ChangeColor runs a
 * coroutine that waits the color's accumulate time, optionally activates and plays that color's
 * ripple and sound, then calls SetColor. Only one pending change is kept, because a new request
 * stops the previous coroutine. SetInnerPlate must be called before any color actually changes,
 * since SetInnerPlateColor uses the material it stores.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Summon.Effect {
    /// <summary>
    /// One entry per color id. flames and accumulateTimes are indexed by the same id.
    /// </summary>
    [Serializable]
    internal class FlameEffects {
        /// <summary>火柱</summary>
        public ParticleSystem flameParticle;

        /// <summary>火柱周りのわっか</summary>
        public ParticleRunner rippleRunner;

        public Color innerPlateBlinkColor = Color.gray;
    }

    public class FlameColorChanger : MonoBehaviour {
        private const string BlinkColorPropertyName = "_BlinkColor";

        /// <summary>
        /// 初期色
        /// </summary>
        [SerializeField]
        public int DefaultColorId;

        /// <summary>
        ///（待機状態のままロングプレスを続けた際）どの色まで溜まったらとのタイミングで、何秒後に色を変えるか
        /// </summary>
        [SerializeField]
        [Tooltip("0=H,1=R,2=SR,3=E,4=Lに対応して使用されます.5~は自由に使用可")]
        private float[] accumulateTimes;

        /// <summary>
        /// 色ごとの火柱・リプル
        /// </summary>
        [SerializeField]
        private FlameEffects[] flames;

        /// <summary>
        /// リプルの音
        /// </summary>
        [SerializeField]
        private ManagedAudioSource rippleAudioSource;

        // おさらばムービーで使われている球の外側を覆っている球のmaterial
        private Material innerPlateMaterial;
        /// <summary>
        /// Shader property id for _BlinkColor, filled in by SetInnerPlate.
        /// </summary>
        private int innerPlateBlinkColorPropertyId;

        /// <summary>
        /// 現在表示中の火柱インデックス
        /// <para>0=H,1=R,2=SR,3=E,4=L...</para>
        /// </summary>
        public int CurrentColorId {
            get { return currentColorId; }
            // Out-of-range ids are clamped. For example, with 5 flames a value of 7 becomes 4 and
            // -1 becomes 0.
            private set { currentColorId = Mathf.Clamp(value, 0, flames.Length - 1); }
        }

        private int currentColorId;

        private Coroutine changingColorCoroutine;


        private void Awake() {
            // The two arrays must line up because ChangeColor reads accumulateTimes with the same
            // index it uses for flames.
            Debug.Assert(accumulateTimes.Length == flames.Length, "lack element of accumulateTime or flame");
            // なにはともあれデフォルトに設定する
            CurrentColorId = DefaultColorId;
        }


        private void OnEnable() {
            // 再利用前提なのでOnEnableでもなんかする
            foreach (var flame in flames) {
                // Every flame is hidden first, so only the default one is active afterwards
                // whatever state the object was left in.
                Disappear(flame.flameParticle);
            }

            Appear(flames[DefaultColorId].flameParticle);
            // Set after the particles so SetColor's same-color check matches what is shown. The
            // inner-plate color is not reset here.
            CurrentColorId = DefaultColorId;
        }


        public void SetInnerPlate(MeshRenderer mesh) {
            // Renderer.material returns this renderer's own material instance, so the tint does
            // not reach other renderers sharing the asset.
            SetInnerPlate(mesh.material);
        }

        public void SetInnerPlate(Material mat) {
            innerPlateMaterial = mat;
            innerPlateBlinkColorPropertyId = Shader.PropertyToID(BlinkColorPropertyName);
        }

        /// <summary>
        /// 指定した色まで即座に変色させる
        /// </summary>
        public void SetColor(int colorId) {
            Debug.Assert(colorId >= 0 && colorId < flames.Length, "invalid color id".Fmt(colorId));

            if (CurrentColorId == colorId) {
                return;
            }

            // The old flame is found through CurrentColorId, so the assignment at the end must
            // stay last. This does not stop a pending ChangeColor coroutine, which still applies
            // its own color when its wait ends.
            Disappear(flames[CurrentColorId].flameParticle);
            Appear(flames[colorId].flameParticle);
            SetInnerPlateColor(colorId);
            CurrentColorId = colorId;
        }

        private void Disappear(ParticleSystem particle) {
            particle.gameObject.SetActive(false);
        }

        private void Appear(ParticleSystem particle) {
            particle.gameObject.SetActive(true);
        }

        private void SetInnerPlateColor(int colorId) {
            Debug.Assert(colorId >= 0 && colorId < flames.Length, "invalid color id".Fmt(colorId));
            innerPlateMaterial.SetColor(innerPlateBlinkColorPropertyId, flames[colorId].innerPlateBlinkColor);
        }


        /// <summary>
        /// 指定した色に徐々に変色させる
        /// </summary>
        public void ChangeColor(int colorId) {
            ChangeColor(colorId, true);
        }

        public void ChangeColorWithoutRipple(int colorId) {
            ChangeColor(colorId, false);
        }

        /// <summary>
        /// 指定した色に徐々に変色させる (リプルはオプション)
        /// </summary>
        public void ChangeColor(int colorId, bool withRipple) {
            Debug.Assert(colorId >= 0 && colorId < flames.Length, "invalid color id".Fmt(colorId));

            // CurrentColorId only changes when the coroutine finishes. Asking for the color still
            // shown while another change is pending therefore returns here and leaves that change
            // running.
            if (CurrentColorId == colorId) {
                return;
            }

            // もし色変更アニメ中なら中断させて飛ばす
            if (changingColorCoroutine != null) {
                Debug.LogWarning(
                    "interrupted ChangeColor({0}) and canceled changing flame color".Fmt(colorId));
                StopCoroutine(changingColorCoroutine);
            }

            // The callback clears the handle once the coroutine completes. A stopped coroutine
            // never runs it, but its handle is replaced here anyway.
            changingColorCoroutine = StartCoroutine(ChangeColor(colorId, withRipple, () => changingColorCoroutine = null));
        }

        private IEnumerator ChangeColor(int colorId, bool withRipple, Action callback) {
            // 飛び色対策のためアニメ速度が速くても最初は溜めさせる
            yield return new WaitForSeconds(accumulateTimes[colorId]);

            // リプル
            if (withRipple && flames[colorId].rippleRunner != null) {
                // runner側のリプルはデフォルトでは有効になっていないため、有効にする
                flames[colorId].rippleRunner.gameObject.SetActive(true);

                // リプル再生
                flames[colorId].rippleRunner.Play(0f, true);

                if (rippleAudioSource != null) {
                    rippleAudioSource.Play(null);
                }
            }

            SetColor(colorId);
            callback.SafeCall();
        }

        /// <summary>
        /// リプルをスキップさせる
        /// </summary>
        /// <param name="colorId">ripple id</param>
        public void SkipRipple(int colorId) {
            // Only deactivates the ripple object. colorId is not range-checked, so it must be a
            // valid flames index.
            if (flames[colorId].rippleRunner != null) {
                flames[colorId].rippleRunner.gameObject.SetActive(false);
            }
        }
    }
}
