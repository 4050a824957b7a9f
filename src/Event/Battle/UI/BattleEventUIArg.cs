/*
 * Carries the chosen event to the battle event entrance when that screen is pushed as a plane UI.
 */
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventUIArg
    {
        public EventInfo eventInfo;

        public BattleEventUIArg(EventInfo eventInfo)
        {
            this.eventInfo = eventInfo;
        }
    }

}
