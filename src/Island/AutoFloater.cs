/*
 * Bobs the object up and down on a cosine curve by rewriting localPosition every frame as (0, y,
 * 0), so any X or Z local offset is overwritten. Start fills a table with one cycle of offsets,
 * and Update steps through that table in a loop.
 */
namespace Belretec.Island
{
    using UnityEngine;

    public class AutoFloater : MonoBehaviour
    {
        /// <summary>
        /// Y方向振幅
        /// </summary>
        public float amplitudeY = 0.0625f;

        /// <summary>
        /// 周期フレーム
        /// </summary>
        public int cycleFrame = 120;

        /// <summary>
        /// 現在フレーム
        /// </summary>
        private int currentFrame = 0;

        /// <summary>
        /// Y方向移動量
        /// </summary>
        private float[] yArray;

        void Start()
        {
            // Y方向移動量をあらかじめ計算しておく。
            yArray = new float[cycleFrame];
            for (int i = 0; i < cycleFrame; i++)
            {
                // Index i maps to the angle 2πi/cycleFrame. With the default 120 frames, i=30
                // gives 0 and i=60 gives -amplitudeY.
                yArray[i] = Mathf.Cos(i / (float)cycleFrame * 2.0f * Mathf.PI) * amplitudeY;
            }
        }

        void Update()
        {
            // フレームを更新する。
            currentFrame++;
            // The frame counter advances before it is read, so the first frame shown uses index 1
            // and not 0.
            if (currentFrame >= cycleFrame) currentFrame = 0;

            // オブジェクトに移動量を設定する。
            transform.localPosition = new Vector3(0, yArray[currentFrame], 0);

        }
    }
}
