/*
 * Close button for the upgrade confirmation screen, which enables itself at start and whose only
 * click handler is the root's Close.
 */
using Belretec.Island.UI.TileInformation;
using Belretec.Common.UI.Input;

namespace Belretec.Island.UI.TileUpgradeConfirmation
{
    public class CloseUIButton : ButtonEventTrigger
    {
        protected override void Start()
        {
            base.Start();
            SetEnabledState();

            onClick.RemoveAllListeners();
            onClick.AddListener(TileUpgradeConfirmationUIRoot.Instance.Close);
        }
    }
}
