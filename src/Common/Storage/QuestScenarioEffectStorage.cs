/*
 * Loads the effect rows of one quest scenario from the shared SQLite database, sorted by scene
 * order. It runs a raw query through the database held by StorageRoot. Each result row then
 * becomes a QuestScenarioEffectData through the converter registered for that type.
 */
using System.Collections.Generic;
using System.Text;
using Elrezo;
using Elrezo.Sqlite;

namespace Belretec.Common.Storage
{
    public class QuestScenarioEffectStorage : BaseStorage<QuestScenarioEffectStorage, QuestScenarioEffectData>
    {
        DB Database
        {
            get { return StorageRoot.Instance.Database; }
        }

        public List<QuestScenarioEffectData> GetByScenarioId(long scenarioId)
        {
            // The trailing space in "{0} " keeps the id apart from Order by. Scenario 7 gives
            // "...scenarioId = 7 Order by ...sceneOrder Asc".
            var builder = new StringBuilder(
                "Select QuestScenarioEffectData.* From QuestScenarioEffectData " +
                "Where QuestScenarioEffectData.scenarioId = " + "{0} ".Fmt(scenarioId) +
                "Order by QuestScenarioEffectData.sceneOrder Asc");

            var result = Database.Database.ExecuteQuery(builder.ToString());
            var effectDataList = new List<QuestScenarioEffectData>();

            // A null result yields an empty list, so callers get a list back in every case.
            if (result == null)
            {
                return effectDataList;
            }

            var converter = Database.GetOperation<QuestScenarioEffectData>().Converter;

            using (result)
            {
                while (result.Next())
                {
                    effectDataList.Add(converter.FromRow(result));
                }
            }

            return effectDataList;
        }
    }

    public class QuestScenarioEffectData : BaseStorageData
    {
        public long scenarioId;
        public long sceneOrder;
public int effectType;
        public string value;
    }
}
