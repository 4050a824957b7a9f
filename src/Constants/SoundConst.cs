/*
 * Declares common sound effects as ISoundPlayable entries built by SoundInfo.SE from a sheet path
 * and a cue name. It also collects the shared ones into an array, and defines a separate
 * title-call sound on its own sheet.
 */
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Constants
{
    [CriWareSoundConstant]
    public static class SoundConst {
        /// <summary>
        /// Declared const so the field initializers below can use the sheet paths directly.
        /// </summary>
        public const string CommonSESheet = "Builtin/SE/Common";
        public const string BuiltinTitleCallSheet = "Builtin/SE/BuiltinTitleCall";
        /// <summary>
        /// Cancel, OK and TapEnabledButton all point at the same cue. ErrorSEPath below reuses the
        /// TapDisabledButton cue.
        /// </summary>
        public static readonly ISoundPlayable CancelSEPath = SoundInfo.SE(CommonSESheet, "TapEnabledButton");
        public static readonly ISoundPlayable OKSEPath = SoundInfo.SE(CommonSESheet, "TapEnabledButton");
        public static readonly ISoundPlayable TapEnabledButtonSEPath = SoundInfo.SE(CommonSESheet, "TapEnabledButton");
        public static readonly ISoundPlayable TapDisabledButtonSEPath = SoundInfo.SE(CommonSESheet, "TapDisabledButton");
        public static readonly ISoundPlayable MoveUISEPath = SoundInfo.SE(CommonSESheet, "MoveUI");
        public static readonly ISoundPlayable MoveUI2SEPath = SoundInfo.SE(CommonSESheet, "MoveUI2");
        public static readonly ISoundPlayable ErrorSEPath = SoundInfo.SE(CommonSESheet, "TapDisabledButton");
        public static readonly ISoundPlayable SelectSEPath = SoundInfo.SE(CommonSESheet, "Select");
        public static readonly ISoundPlayable UnselectSEPath = SoundInfo.SE(CommonSESheet, "Unselect");
        public static readonly ISoundPlayable LockSEPath = SoundInfo.SE(CommonSESheet, "Lock");
        public static readonly ISoundPlayable UnlockSEPath = SoundInfo.SE(CommonSESheet, "UnLock");
        public static readonly ISoundPlayable BillingSEPath = SoundInfo.SE(CommonSESheet, "Billing");
        public static readonly ISoundPlayable UseItemSEPath = SoundInfo.SE(CommonSESheet, "UseItem");
        public static readonly ISoundPlayable HomeButtonSEPath = SoundInfo.SE(CommonSESheet, "HomeButton");

        /// <summary>
        /// Lists twelve of the fields above. BillingSEPath and UseItemSEPath are not included. It
        /// must stay below those fields so they are already initialized.
        /// </summary>
        public static readonly ISoundPlayable[] CommonSEArray = new[]
        {
            CancelSEPath, OKSEPath, TapEnabledButtonSEPath, TapDisabledButtonSEPath, MoveUISEPath, MoveUI2SEPath, ErrorSEPath, SelectSEPath, UnselectSEPath, LockSEPath, UnlockSEPath, HomeButtonSEPath,
        };

        /// <summary>
        /// Uses BuiltinTitleCallSheet rather than the common sheet.
        /// </summary>
        public static readonly ISoundPlayable BuildinTitleCallPath = SoundInfo.SE(BuiltinTitleCallSheet, "BuiltinTitleCall");
    }
}
