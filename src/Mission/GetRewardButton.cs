/*
 * Claim button on a mission cell. After base setup it registers a click handler that passes the
 * owning cell's Id to ClickGetRewardButton on MissionUIRoot's current child state.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Mission
{
    /// <summary>
    /// リストにある報酬を獲得ボタンクリック時処理
    /// </summary>
    public class GetRewardButton : ScrollItemPartsButton
    {
        /// <summary>
        /// スクロールアイテムクラス
        /// </summary>
        [SerializeField]
        private MissionScrollItem missionScrollItem;

        /// <summary>
        /// パーツがアクティブになりタップ有効時SEのパス
        /// </summary>
        protected override ISoundPlayable[] EnabledButtonSEPaths
        {
            get
            {
                // A new array is built on each read; it makes the part play the OK sound while it
                // is enabled.
                return new ISoundPlayable[]
                {
                    SoundConst.OKSEPath,
                };
            }
        }

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(GetReward);
        }

        /// <summary>
        /// 報酬獲得時処理
        /// </summary>
        private void GetReward()
        {
            MissionUIRoot.Instance.CurrentChild.ClickGetRewardButton(missionScrollItem.Id);
        }
    }
}
