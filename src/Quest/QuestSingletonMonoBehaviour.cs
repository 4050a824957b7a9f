/*
 * Generic singleton base for Quest behaviours, adding IQuestSingletonMonoBehaviour to
 * OneSceneSingletonMonoBehaviour.
 */
using Belretec.Common;

namespace Belretec.Quest
{
    public class QuestSingletonMonoBehaviour<T> : Belretec.Common.OneSceneSingletonMonoBehaviour<T>, IQuestSingletonMonoBehaviour where T : QuestSingletonMonoBehaviour<T> { }
}
