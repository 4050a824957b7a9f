/*
 * Base for preparation states that keeps the normal state's save-on-leave behaviour but overrides
 * InstantiateUIByState with an empty body, so no palette subtitle is shown.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using UnityEngine;

    public abstract class DeckEditorPreparationState : DeckEditorNormalState
    {
        private const string TitleImagePath = "Common/TitleBar/DeckEditor";

        protected DeckEditorPreparationState()
        {
        }

        public override void InstantiateUIByState()
        {
        }
    }
}
