/*
 * Only encyclopedia state id; EncyclopediaRoot uses Normal as its default.
 */
namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaState
    {
        public const int Normal = 1;
    }
}
