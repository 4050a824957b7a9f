/*
 * Sends tutorial progress and completion through TutorialCall on the shared BelretecClient,
 * returning Futures of the raw responses.
 */
using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Calls;
using Elrezo.Concurrent;

namespace Belretec.Network
{
	public class TutorialManager
	{
		BelretecClient client;
		TutorialCall tutorialCall;

		public TutorialManager (BelretecClient client)
		{
			this.client = client;
			tutorialCall = new TutorialCall (this.client);
		}

		//進捗記録
		public Future<TutorialProgressResponseInfo> TutorialProgress (TutorialProgressInfo progress)
		{
			// Unlike TutorialFinish, progress reports add NoErrorHandling and go out with
			// CallSilently rather than Call.
			var future = tutorialCall.TutorialProgress (progress)
				.NoErrorHandling ()
				.CallSilently ();
			return future;
		}

		//チュートリアル完了
		public Future<TutorialFinishResponseInfo> TutorialFinish (CreateUserInfo createUserInfo, TutorialProgressInfo progress)
		{
			// createUserInfo and progress are sent together in one request.
			var future = tutorialCall.TutorialFinish (createUserInfo, progress)
				.Call ();
			return future;
		}
	}
}
