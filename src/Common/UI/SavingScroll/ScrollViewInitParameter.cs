/*
 * Builder-style settings for a scroll update: a finish callback, an initial Id with its position,
 * and the per-frame time budget the storekeeper uses for site initialization; each setter changes
 * the instance and returns it so calls chain.
 */
using System;

namespace Belretec.Common.UI.SavingScroll
{
    public class ScrollViewInitParameter
    {
        public static readonly ScrollViewInitParameter Default = new ScrollViewInitParameter();

        public ScrollViewInitParameter()
        {
            this.OnInitFinished = null;
            this.InitialId = null;
            // 1/120 s is about 8.3 ms.
            this.UpdateWorksTimeSeconds = 1 / 120f; // Common.UIのScrollViewのように
        }

        public Action OnInitFinished { get; protected set; }

        /// <summary>
        /// ScrollView初期化時の初期位置を設定する具体的なIdを指定できる
        /// </summary>
        public long? InitialId { get; protected set; }

        /// <summary>
        /// ScrollView初期化時のInitialPosition位置を表現するIdを指定できる
        /// </summary>
        public InitialPosition InitialPosition { get; protected set; }

        /// <summary>
        /// 秒 1フレーム分の時間
        /// </summary>
        public float UpdateWorksTimeSeconds { get; protected set; }

        public ScrollViewInitParameter SetCallbackInitFinished(Action onInitFinished)
        {
            this.OnInitFinished = onInitFinished;
            return this;
        }

        public ScrollViewInitParameter SetInitialIdAndPosition(long? initialId, InitialPosition initialPosition = InitialPosition.Center)
        {
            this.InitialId = initialId;
            this.InitialPosition = initialPosition;
            return this;
        }

        public ScrollViewInitParameter IgnoreFPS()
        {
            // Sets the budget to 1/16 s, 62.5 ms, which is 7.5 times the default 1/120 s.
            UpdateWorksTimeSeconds = 1 / 16f;
            return this;
        }
    }
}
