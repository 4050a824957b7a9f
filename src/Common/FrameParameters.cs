namespace Belretec.Common
{
    /// <summary>
    /// ウィンドウの枠のUISpriteの長さ調整のための定数クラス
    /// </summary>
    public class FrameParameters
    {
        /// <summary>
        /// 枠の長さ[pixel]
        /// </summary>
        public float frameWeight = 46;

        /// <summary>
        /// 影の長さ[pixel]
        /// </summary>
        public float windowShadowWeight = 30;
    }
}
