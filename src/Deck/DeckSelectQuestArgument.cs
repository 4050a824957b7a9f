/*
 * Carries the stage, scenario and card ids for a quest deck selection.
 */
using JetBrains.Annotations;

namespace Belretec.BattleEntrance
{
    [UsedImplicitly]
    public class DeckSelectQuestArgument
    {
        public long stageId;
        public long scenarioId;
        public long cardId;
    }
}
