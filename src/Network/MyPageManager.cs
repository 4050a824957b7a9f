/*
 * Builds its own BattleCall on the given client and exposes the battle history request. It is
 * issued with Call(false), and a make method builds the same request object without issuing it.
 */
using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;



namespace Belretec.Network
{
    public class MyPageManager
    {
        private BelretecClient clinet;
        private BattleCall battleCall;

        public MyPageManager(BelretecClient client)
        {
            clinet  = client;

            // This is a separate BattleCall instance from any other manager's, built from the
            // stored clinet field.
            battleCall = new BattleCall(clinet);
        }

        public  Future<HistoriesResponseInfo> BattleLogRequest()
        {
            return battleCall.Histories()
                .Call(false);
        }

        public HistoriesRequestInfo makeHistoriesRequestInfo()
        {
            return battleCall.makeHistoriesRequestInfo();
        }
        
    }
}
