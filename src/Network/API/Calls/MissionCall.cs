/*
 * Lists mission statuses by GET and claims rewards by posting a list of mission status ids.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class MissionCall
    {
        private BelretecClient client;
        public MissionCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<StatusesResponseInfo> Statuses()
        {
            return client.Get<StatusesResponseInfo>("/api/mission/statuses");
        }
        public StatusesRequestInfo makeStatusesRequestInfo()
        {
            return new StatusesRequestInfo();
        }
        /// <summary>
        /// All ids go in one post under "missionStatusIds". The list is passed as given, so
        /// duplicates or an empty list are sent unchanged.
        /// </summary>
        public APIRequest<MissionRewardReceivesResponseInfo> MissionRewardReceives(List<long> missionStatusIds)
        {
            var parameters = new Dictionary<string,object> {
                { "missionStatusIds", missionStatusIds},
            };
            return client.Post<MissionRewardReceivesResponseInfo>("/api/mission/mission_reward_receives", parameters);
        }
    }
}
