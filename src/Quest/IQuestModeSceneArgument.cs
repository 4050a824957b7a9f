using Belretec.Common.Enum;

namespace Belretec.Quest
{
    /// <summary>
    /// A Quest scene argument that tells the quest mode to show.
    /// </summary>
    public interface IQuestModeSceneArgument
    {
        QuestMode Mode { get; }
    }
}
