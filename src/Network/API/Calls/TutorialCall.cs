/*
 * Reports tutorial progress by posting a progress object, and ends the tutorial by posting that
 * progress together with user-creation info.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class TutorialCall
    {
        private BelretecClient client;
        public TutorialCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<TutorialProgressResponseInfo> TutorialProgress(TutorialProgressInfo progress)
        {
            var parameters = new Dictionary<string,object> {
                { "progress", progress},
            };
            return client.Post<TutorialProgressResponseInfo>("/api/tutorial/tutorial_progress", parameters);
        }
        /// <summary>
        /// The finish call carries createUserInfo and the final progress in one body, so both are
        /// sent in a single request rather than two.
        /// </summary>
        public APIRequest<TutorialFinishResponseInfo> TutorialFinish(CreateUserInfo createUserInfo, TutorialProgressInfo progress)
        {
            var parameters = new Dictionary<string,object> {
                { "createUserInfo", createUserInfo},
                { "progress", progress},
            };
            return client.Post<TutorialFinishResponseInfo>("/api/tutorial/tutorial_finish", parameters);
        }
    }
}
