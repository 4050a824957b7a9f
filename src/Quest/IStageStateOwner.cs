using Belretec.Common.Enum;

namespace Belretec.Quest
{
    /// <summary>
    /// The quest scene's selection state (map, difficulty, mode) as the map and stage screens see
    /// it; StageStateMonoBehaviour implements it.
    /// </summary>
    public interface IStageStateOwner
    {
        event System.Action UpdateStateEvent;
        event System.Action<long> UpdateMapEvent;

        long CurrentMapId { get; }
        int CurrentDifficulty { get; }
        QuestMode Mode { get; }

        void OnChangeMap(long mapId);
        void OnChangeDifficulty(DifficultyTab tab);
        void OnStageAreaSelected(StageArea area);
        void OnStageSelectClosed(StageSelectUIRoot ui);
    }
}
