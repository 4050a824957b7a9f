using Belretec.Card;

namespace Belretec.Island
{
    /// <summary>
    /// Reads a card's demeanor actions from its card id.
    /// </summary>
    public static class DemeanorExtension
    {
        public static int GetAction(this long cardId, Demeanor demeanor)
        {
            return DemeanorUtility.GetAction(cardId, demeanor);
        }
    }
}
