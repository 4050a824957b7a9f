/*
 * Animates an Image fill toward a target held as an exact fraction that can exceed one, so the bar
 * can run several laps. Callers either jump with SetCurrent or set a target with SetDestination.
 * Each frame, Update then moves current one sixteenth of the remaining distance until it equals
 * the target. SetGauge shows only the part of the value within the current lap.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    // ゲージの変化をアニメーション化
    [RequireComponent(typeof(Image))]
    public class Gauge : MonoBehaviour
    {
        /// <summary>
        /// The value is basis plus num over denom, with num kept between 0 and denom. For example,
        /// basis 2, num 30 and denom 100 give Num 230, which is the value 2.3.
        /// </summary>
        private struct Fraction {
            public long basis;  // 1 を分母に持つ分数で、1.0以上の数字を求められるようにするのに使う
            public long num;    // basisを除外した部分の分子
            public long denom;  // basisを除外した部分の分母
            public float Num {  // numをbasisで補正したもの
                get {
                    return basis * denom + num;
                }
            }
        }

        [SerializeField]
        private Image gaugeImage;

        // EXPゲージのみ上限に達したときにエフェクトを出す
        [SerializeField]
        private Animator gaugeMaxEffect;

        private const string BlinkSwitchName = "Blink";

        // Fractionクラス参照
        private Fraction current;
        private Fraction destination;

        // 1/16 ずつゲージが移動するようにしている。 
        private const float Ratio = 0.0625f;

        // 移動中か？
        public bool IsMove {
            get {
                // Fractions are compared by cross-multiplying, so 1/2 and 50/100 count as equal
                // even though their denominators differ.
                return !(current.Num * destination.denom == destination.Num * current.denom);
            }
        }

        // 移動方向が左か？
        public bool IsMovingLeft {
            get {
                return current.Num * destination.denom > destination.Num * current.denom;
            }
        }

        // 移動方向が右か？
        public bool IsMovingRight {
            get {
                return current.Num * destination.denom < destination.Num * current.denom;
            }
        }

        private void Awake()
        {
            if (gaugeImage == null)
            {
                gaugeImage = gameObject.GetComponent<Image>();
            }

            gaugeImage.type = Image.Type.Filled;

            current.basis = 0;
            current.num = 0;
            current.denom = 1;
            destination.basis = 0;
            destination.num = 0;
            destination.denom = 1;
        }

        // 移動中(IsMove == true) なら毎フレーム更新する
        private void Update()
        {
            if (!IsMove) return;

            // Example: with current 0/100 and destination 100/100, next is 0 × 15/16 + 1 × 1/16 =
            // 0.0625, which gives nextNum 6.
            float next = (float)current.Num / current.denom * (1 - Ratio) + (float)destination.Num / destination.denom * Ratio;  // 現在値を移動先に少し近づける

            // nextは移動終了直後の数値。計算誤差によって、移動が終わらないで同じナンバーにとどまるのを防ぐ
            long nextNum = (long)(next * current.denom);
            // Example: stepping from 99/100 toward 100/100 gives 99.06, which truncates back to
            // 99. The one-unit step then makes it 100.
            if (nextNum == current.Num)
            {
                if (IsMovingLeft) nextNum -= 1;
                else nextNum += 1;
            }
            
            // 移動終了時は、destinationと同じ値にする。
            if(nextNum == destination.Num)
            {
                // Copying the denominator as well as the numerator makes the comparison exact, so
                // IsMove becomes false.
                current.basis = destination.basis;
                current.num = destination.num;
                current.denom = destination.denom;

                SetGauge();
                return;
            }

            // basisにちゃんと繰り上がりしてるか確認

            int basisError = 0;
            // nextNum is the total numerator including whole laps, and each full denom above it
            // moves into basis. The test is strict, so a value exactly at denom stays as a full
            // lap with num equal to denom instead of carrying.
            for (; nextNum > current.denom; nextNum -= current.denom)
            {
                basisError += 1;
            }

            current.basis = basisError;
            current.num = nextNum;

            SetGauge();
        }

        private void SetGauge()
        {
            gameObject.SetActive(true);
            // Only num over denom is shown, clamped to 0..1. Basis is ignored, so a value of 2.3
            // fills 30 percent.
            double fillRatio = System.Math.Min(1.0, System.Math.Max(0.0, (double)current.num / current.denom));
            gaugeImage.fillAmount = (float)fillRatio;

            if (gaugeMaxEffect != null)
            {
                gaugeMaxEffect.SetBool(BlinkSwitchName, current.num == current.denom);
            }
        }

        public void HideGauge()
        {
            SetCurrent(0, 1, 0);
        }

        /// <summary>
        /// ゲージ(ゲージバーが減る)を一気に変動させる(アニメとかしない)
        /// basis * denom + num / denom の分数を表す。
        /// </summary>
        public void SetCurrent(long num, long denom, long basis = 0)
        {
            Debug.Assert(denom != 0);       // 分母が 0 で初期化 はあり得ない

            // Clamps num into 0..denom, so 150 over 100 becomes 100 over 100; basis is not
            // clamped. Current and destination get equal values, so nothing animates.
            long correctedNum = (num < 0) ? 0 : ((num <= denom) ? num : denom);   // 0 <= num <= denom を満たすように

            destination.basis = basis;
            destination.num = correctedNum;
            destination.denom = denom;
            current.basis = basis;
            current.denom = denom;
            current.num = correctedNum;

            SetGauge();
        }

        /// <summary>
        /// ゲージの値を指定の値に移行する(アニメーション中でも!!)
        /// 0 &lt; 1 * basis + num/denom  の分数を表す。
        /// </summary>
        public void SetDestination(long num, long denom, long basis = 0)
        {
            Debug.Assert(denom != 0);       // 分母が 0 で初期化 はあり得ない

            destination.basis = basis;

            long nextDestinationNum = ((num < 0) ? 0 : ((num > denom) ? denom : num));
            destination.num = nextDestinationNum;

            long nextDestinationDenom = denom;
            destination.denom = nextDestinationDenom;

            // currentの値が不自然になるのを防ぐため、基本的にcurrentの値を修正する。

            // 分母を揃える
            current.num = (long)((float)nextDestinationDenom * (float)current.num / current.denom);
            // After the rescale above, current shares the destination's denominator. For example,
            // 30/60 becomes 50/100, and any remainder is truncated.
            current.denom = destination.denom;


            // 方向によって分子の誤差が累積されるので, その誤差分を目的値に近づける。
            if (current.basis < destination.basis)
            {
                // Places current within one lap of the target. With a destination of 3 + 20/100, a
                // current num of 10 becomes 3 + 10/100, while 80 becomes 2 + 80/100 and animates
                // through one wrap.
                if (current.num * destination.denom <= destination.num * current.denom)
                {
                    current.basis = destination.basis;
                }
                else
                {
                    current.basis = destination.basis - 1;
                }
            }
            else if (current.basis > destination.basis)
            {
                // The downward case mirrors this: a current num below the destination's lands one
                // lap above it, otherwise it lands in the same lap.
                if (current.num * destination.denom < destination.num * current.denom)
                {
                    current.basis = destination.basis + 1;
                }
                else
                {
                    current.basis = destination.basis;
                }
            }


            SetGauge();
        }

    }
}
