using Belretec.Card.UI.Composition;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;

namespace Belretec.Card.UI.CardEntrance
{
    /// <summary>
    /// Card hub screen root: each of its buttons pushes one card screen. The composition screen is
    /// told it was entered from here.
    /// </summary>
    public class CardEntranceUIRoot : UIPrefabRoot<CardEntranceUIRoot, CardEntranceUIChildRoot>, IPlaneUIStarter
    {
        private const int StateNormal = 1;

        public override int DefaultState => StateNormal;

        /// <summary>
        /// The hub loads nothing, so it is ready as soon as it exists.
        /// </summary>
        public bool IsPrepared => true;

        protected override void SetChildRoot()
        {
            childDictionary.Add(StateNormal, gameObject.AddComponent<CardEntranceUIChildRoot>());
        }

        public void toOwnedCardList()
        {
            PushUI(PlaneUIName.OwnedCardList);
        }

        public void toComposition()
        {
            PushUI(PlaneUIName.Composition, new CardCompositionUIArgument(TransitionFrom.CardEntrance));
        }

        public void toEvolution()
        {
            PushUI(PlaneUIName.Evolution);
        }

        public void toRepatration()
        {
            PushUI(PlaneUIName.Repatration);
        }

        public void toEncyclopedia()
        {
            PushUI(PlaneUIName.Encyclopedia);
        }

        public void toDeckEditor()
        {
            PushUI(PlaneUIName.DeckEditor);
        }

        private void PushUI(PlaneUIName uiName, object uiArg = null)
        {
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).PushUI(uiName, uiArg);
        }
    }
}
