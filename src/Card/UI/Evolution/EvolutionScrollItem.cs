/*
 * Scroll list item for the evolution screen that holds a selected flag and a window reference.
 * Setting IsSelected raises Selecting with the new value before storing it, so handlers get the
 * new state through their argument while IsSelected still returns the old one.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.Evolution
{
    /// <summary>
    /// 進化UIのスクロールヴューのアイテム。
    /// </summary>
    public class EvolutionScrollItem : OwnedCardScrollItem
    {
        public delegate void SelectingListener(bool isSelected);

        /// <summary>
        ///     選択中？
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (Selecting != null)
                {
                    Selecting(value);
                }

                isSelected = value;
            }
        }

        private bool isSelected;

        /// <summary>
        ///     このアイテムがもっているウィンドウ。
        /// </summary>
        public ScrollItemWindow Window
        {
            get => window;
            set => window = value;
        }

        private ScrollItemWindow window;

        /// <summary>
        ///     選択処理が行われるときに呼び出されるイベントです。
        /// </summary>
        public event SelectingListener Selecting;
    }
}
