/*
 * Carries the deck id the editor should select first. The value comes from the constructor, and
 * the protected setter leaves later changes to subclasses.
 */
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.DeckEditor
{
    /// <summary>
    /// デッキエディタに渡す引数
    /// </summary>
    public class DeckEditorUIArgument
    {
        public DeckEditorUIArgument(
                int initialSelfDeckId
            )
        {
            InitialSelfDeckId = initialSelfDeckId;
        }

        // 各デッキエディットのRootで使用する引数

        /// <summary>
        /// 初期の選択デッキID
        /// </summary>
        public int InitialSelfDeckId
        {
            get; protected set;
        }
    }
}
