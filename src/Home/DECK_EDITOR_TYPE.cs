using Belretec.Card.UI.DeckEditor;

namespace Belretec.Home
{
    /// <summary>
    /// The deck editor mode a plane screen opens the editor in; each value is the matching
    /// DeckEditorState key.
    /// </summary>
    public enum DECK_EDITOR_TYPE
    {
        RECOMMEND = DeckEditorState.CardMenu,
        PVP = DeckEditorState.Versus,
        PVP_BY_CODE = DeckEditorState.VersusByCode,
        SIEGE = DeckEditorState.Siege,
        QUEST = DeckEditorState.Quest,
        FAVORITE = DeckEditorState.MyPage,
    }
}
