using Belretec.Common.UI.SavingScroll;

namespace Belretec.Island.UI.TileScroll
{
    /// <summary>
    /// タイルスクロールのアイテム。
    /// </summary>
    public class TileScrollItem : AutoMoveScrollItem
    {
        /// <summary>
        /// アイテムの設定。
        /// </summary>
        private TileScrollSetting tileScrollSetting = null;
        /// <summary>
        /// アイテムの設定の Getter
        /// </summary>
        public TileScrollSetting TileScrollSetting {
            get {
                return this.tileScrollSetting;
            }
        }

        /// <summary>
        /// 設定の Setter
        /// </summary>
        /// <param name="tileScrollItemSetting">設定</param>
        public void SetSetting(TileScrollSetting tileScrollItemSetting)
        {
            // Replaces the setting, and null is accepted.
            this.tileScrollSetting = tileScrollItemSetting;
        }
    }
}
