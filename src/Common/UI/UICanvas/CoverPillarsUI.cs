namespace Belretec.Common.UI.UICanvas
{
    /// <summary>
    /// 画面左右にパイラーを付け、タイトルバーを付け、戻るボタンを配置したUIを表示するスタックユーティリティクラス
    /// </summary>
    public class CoverPillarsUI : CoverPillarsUICanvas<CoverPillarsUI>
    {
    }
}
