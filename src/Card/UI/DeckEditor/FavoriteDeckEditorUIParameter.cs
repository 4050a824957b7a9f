/*
 * Keeps every DeckEditorUIParameter setting but loads another prefab.
 */
namespace Belretec.Card.UI.DeckEditor
{
    public class FavoriteDeckEditorUIParameter : DeckEditorUIParameter
    {
        protected override string UIPath => "Prefabs/Card/UI/DeckEditorFavoriteUI";
    }
}
