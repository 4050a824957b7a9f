/*
 * Covers a quest stage run. Records are read by GET, and a stage is started with its id, the
 * caller's start info and a client timestamp. The run is then cancelled or finished by a status
 * id. StageStart takes a stageId while cancel and finish take a statusId, so the two ids are not
 * interchangeable here.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class QuestCall
    {
        private BelretecClient client;
        public QuestCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<StageRecordsResponseInfo> StageRecords()
        {
            return client.Get<StageRecordsResponseInfo>("/api/quest/stage_records");
        }
        public StageRecordsRequestInfo makeStageRecordsRequestInfo()
        {
            return new StageRecordsRequestInfo();
        }
        /// <summary>
        /// clientDate goes into the body as a DateTime; how it is serialized, and in which time
        /// zone, is left to the client.
        /// </summary>
        public APIRequest<StageStartResponseInfo> StageStart(long stageId, StageStartRequestSelfInfo stageStartRequestSelfInfo, System.DateTime clientDate)
        {
            var parameters = new Dictionary<string,object> {
                { "stageId", stageId},
                { "stageStartRequestSelfInfo", stageStartRequestSelfInfo},
                { "clientDate", clientDate},
            };
            return client.Post<StageStartResponseInfo>("/api/quest/stage_start", parameters);
        }
        public APIRequest<StageCancelResponseInfo> StageCancel(long statusId)
        {
            var parameters = new Dictionary<string,object> {
                { "statusId", statusId},
            };
            return client.Post<StageCancelResponseInfo>("/api/quest/stage_cancel", parameters);
        }
        /// <summary>
        /// result and kill are ints passed through unchecked.
        /// </summary>
        public APIRequest<StageFinishResponseInfo> StageFinish(long statusId, int result, int kill)
        {
            var parameters = new Dictionary<string,object> {
                { "statusId", statusId},
                { "result", result},
                { "kill", kill},
            };
            return client.Post<StageFinishResponseInfo>("/api/quest/stage_finish", parameters);
        }
    }
}
