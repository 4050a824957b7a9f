/*
 * Scroll item button that uses the disabled-tap sound as its enabled sound and registers no click
 * action of its own.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;

namespace Belretec.Mission {
    public class ReceivedButton : ScrollItemPartsButton
    {
        /// <summary>
        /// パーツタップ有効時SEのパス
        /// </summary>
        protected override ISoundPlayable[] EnabledButtonSEPaths
        {
            get
            {
                return new ISoundPlayable[]
                {
                    SoundConst.TapDisabledButtonSEPath,
                };
            }
        }
    }
}
