/*
 * Integer ids for the deck editor states. DeckEditorRoot uses Undefined as its default and maps
 * each id to a child state component.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using Belretec.Common.Storage;
    using Belretec.Common.UI;
    using Belretec.Network.API.Models;
    using Belretec.Common.Enum;

    public class DeckEditorState
    {
        public const int Undefined = 0;
        public const int CardMenu = 1;
        public const int Versus = 2;
        public const int VersusByCode = 3;
        public const int Siege = 4;
        public const int Quest = 5;
        public const int MyPage = 6;
    }
}
