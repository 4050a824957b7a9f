/*
 * Marker button for opened presents; its click sound is the disabled-tap effect rather than the OK
 * sound.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;

namespace Belretec.PresentBox
{
    /// <summary>
    /// プレゼントボックスUIで受取済みプレゼントに表示するボタン
    /// </summary>
    public class ReceivedButton : ScrollItemPartsButton
    {
        protected override ISoundPlayable[] EnabledButtonSEPaths => new ISoundPlayable[] { SoundConst.TapDisabledButtonSEPath };
    }
}
