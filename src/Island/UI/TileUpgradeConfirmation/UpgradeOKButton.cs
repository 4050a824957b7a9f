/*
 * OK button of the upgrade confirmation dialog; at Start it enables itself and wires its click to
 * the dialog root's Upgrade.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;

namespace Belretec.Island.UI.TileUpgradeConfirmation
{
    /// <summary>
    /// 覚醒確認画面の「OK」ボタンを表現するクラス。
    /// </summary>
    public class UpgradeOKButton : ButtonEventTrigger
    {
        /// <summary>
        /// 初期化。イベントハンドラの設定を実行する。
        /// </summary>
        protected override void Start()
        {
            base.Start();
            SetEnabledState();
            // Clearing first leaves the root's Upgrade as the only runtime listener on the click
            // event.
            this.onClick.RemoveAllListeners();
            this.onClick.AddListener(OneSceneSingletonMonoBehaviour<TileUpgradeConfirmationUIRoot>.Instance.Upgrade);
        }
    }
}
