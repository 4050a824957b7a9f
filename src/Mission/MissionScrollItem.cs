using Belretec.Common.UI.SavingScroll;

namespace Belretec.Mission
{
    /// <summary>
    /// ミッション画面1セル分
    /// </summary>
    public class MissionScrollItem : AutoMoveScrollItem
    {
    }
}
