using System.Collections;

namespace Belretec.Home
{
    /// <summary>
    /// Opens and closes one plane screen for PlaneParentUISwitcher.
    /// </summary>
    public interface IPlaneUISwitch
    {
        bool IsPrepared { get; }

        IEnumerator Prepare();

        void Open(bool canPlaySE);

        IEnumerator Close();

        bool IsOpenedState();

        void EnableRaycasts();

        void DisableRaycasts();

        void DoAfterOpenUI();
    }
}
