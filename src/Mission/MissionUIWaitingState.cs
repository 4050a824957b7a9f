using UnityEngine;

namespace Belretec.Mission
{
    /// <summary>
    /// UIがロード中の際の状態
    /// </summary>
    public class MissionUIWaitingState : MissionUIChildRoot
    {
        /// <summary>
        /// バックボタンクリック時のメソッド
        /// </summary>
        public override void ClickBackButton()
        {
        }

        /// <summary>
        /// ホームボタンクリック時のメソッド
        /// </summary>
        public override void ClickHomeButton()
        {
            // ホームボタンは触らないように
        }
    }
}
