/*
 * Declares the quest scenario table's storage and row type; each row ties a scenario to a card, a
 * boss flag and a background path.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class QuestScenarioStorage:BaseStorage<QuestScenarioStorage,QuestScenarioData>
    {
        
    }

    public class QuestScenarioData : BaseStorageData
    {
        public long scenarioId;
        public long cardId;
        public bool isBoss;
        public string backgroundPath;
        
    }
    
    
}
