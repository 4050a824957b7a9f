using Belretec.Card.UI.Selection;
using Belretec.Common.UI;

namespace Belretec.Card.UI.DeckEditor
{
    /// <summary>
    /// 特撃編成 > 初期状態（遷移時）
    /// </summary>
    public class DeckEditorUndefinedState : DeckEditorChildRoot
    {
        /// <summary>
        /// 状態毎の個別UIの表示
        /// </summary>
        public override void InstantiateUIByState()
        {
        }
    }
}
