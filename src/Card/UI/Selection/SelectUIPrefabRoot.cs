/*
 * Root for card selection screens. Once the base class has instantiated the main palette scroll
 * view, it assigns that view this root's SelectManager, overwriting any manager the view held.
 * Palette items then receive the manager from the view through PaletteStorekeeper.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Constants;

namespace Belretec.Card.UI.Selection
{
    public abstract class SelectUIPrefabRoot<T, TChildRoot, TScrollView, TSelectManager>
        : OwnedCardUIPrefabRoot<T, TChildRoot, TScrollView>
        where T : OwnedCardUIPrefabRoot<T, TChildRoot, TScrollView>
        where TChildRoot : CardUIPrefabChildRoot
        where TScrollView : PaletteView
        where TSelectManager : SelectManager
    {
        public TSelectManager selectionManager;

        protected override void InstantiateMainScrollView(CardScrollViewParameters parameters, UnityEngine.RectTransform parentTransform)
        {
            base.InstantiateMainScrollView(parameters, parentTransform);

            mainScrollView.selectionManager = selectionManager;
        }
    }
}
