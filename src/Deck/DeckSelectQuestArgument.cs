using JetBrains.Annotations;

namespace Belretec.Deck
{
    /// <summary>
    /// Quest parameters passed into deck select, matching SetParameter.
    /// </summary>
    [UsedImplicitly]
    public class DeckSelectQuestArgument
    {
        public long stageId;
        public long scenarioId;
        public long cardId;
    }
}
