/*
 * Scroll item button whose enabled sound is the disabled-tap sound; this class adds no click
 * action, so tapping only gives that sound feedback.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;

namespace Belretec.Mission {
    public class UnachievedButton : ScrollItemPartsButton
    {
        /// <summary>
        /// パーツがアクティブになりタップ有効時SEのパス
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
