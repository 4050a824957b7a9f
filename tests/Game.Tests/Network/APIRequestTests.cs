/*
 * Runs the client's API request path against fake HTTP servers and checks both the parsed result
 * and which error-handler callbacks fired. A request is built by UserCall and sent. The engine is
 * pumped until its future finishes. Ask installs a RecordingHandler on NetworkMaster for one
 * request and resets it in a finally block, so the shared handler is restored even when the run
 * throws. LateServer holds each reply until the test answers it, so two requests can be in flight
 * and resolved in a chosen order. The last test reads NetworkMaster's private close event by
 * reflection to count its subscribers.
 */
using System;
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Json;
using Xunit;

namespace Game.Tests.Network
{
    /// <summary>
    /// xUnit does not run tests of the same collection in parallel, which these tests rely on
    /// because they replace the handler on the shared NetworkMaster instance.
    /// </summary>
    [Collection("Shop caches")]
    public class APIRequestTests
    {
        /// <summary>The scene's error handler, recording which outcome each failure reached.</summary>
        private class RecordingHandler : SimpleAPIErrorHandler, IAPIErrorHandler
        {
            /// <summary>
            /// Each callback appends one string, so comparing the whole list checks both which
            /// callback fired and that it fired exactly once.
            /// </summary>
            public readonly List<string> Outcomes = new List<string>();
            public bool CheckResources;

            /// <summary>
            /// Returns an empty option in place of a follow-up response future, after recording the
            /// outcome.
            /// </summary>
            Option<Future<Response>> Record(string outcome)
            {
                Outcomes.Add(outcome);
                return Option<Future<Response>>.None();
            }

            Option<Future<Response>> IAPIErrorHandler.OnBanned(Response res) => Record("banned");
            Option<Future<Response>> IAPIErrorHandler.OnNewerClientAvailable(Response res) => Record("newer client");
            Option<Future<Response>> IAPIErrorHandler.OnBadRequest(Response res, int resultCode, string message) => Record("bad request " + resultCode + " " + message);
            Option<Future<Response>> IAPIErrorHandler.OnMaintenanceMode(Response res, string url, string message) => Record("maintenance " + url + " " + message);
            Option<Future<Response>> IAPIErrorHandler.OnServerError(Response res) => Record("server error");
            Option<Future<Response>> IAPIErrorHandler.OnNewerResourceAvailable(Response res) => Record("newer resource");
            /// <summary>
            /// Inverts CheckResources, so a handler left at the default false reports that the
            /// resource check is to be skipped.
            /// </summary>
            bool IAPIErrorHandler.IsSkipResourceCheck() => !CheckResources;
        }

        /// <summary>The game server answering each path only when the test says, naming the resource hashes it is given.</summary>
        private class LateServer : AbstractHttpClient
        {
            /// <summary>
            /// Keyed by path, so a second Send to the same path replaces the earlier entry and that
            /// earlier future can no longer be answered.
            /// </summary>
            private readonly Dictionary<string, (FutureCall<Response>, Request)> pending = new Dictionary<string, (FutureCall<Response>, Request)>();

            public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] data)
            {
                // The returned future stays unresolved until Answer is called with the same path;
                // the stored Request lets the eventual Response report its method and path.
                var answer = FutureFactory.NewFuture<Response>();
                pending[path] = (answer, new Request(method.ToString(), path, data));
                return answer;
            }

            public void Answer(string path, string latestHash)
            {
                // The dictionary indexer throws KeyNotFoundException if nothing was sent to this
                // path yet.
                var (answer, request) = pending[path];
                // Every answer is the same success body, resultCode 1 with an empty entry; only
                // the hash headers differ between answers.
                var response = new Response(request) { bytes = System.Text.Encoding.UTF8.GetBytes("{\"resultCode\":1,\"entry\":{}}") };
                response.headers["X-LATEST-BUNDLE-SQLITE-HASH"] = latestHash;
                response.headers["X-LATEST-RESOURCE-SQLITE-HASH"] = latestHash;
                response.headers["X-LATEST-RAWDATA-SQLITE-HASH"] = latestHash;
                answer.SetResult(response);
            }
        }

        /// <summary>
        /// Returns the finished request as its result together with the handler's outcomes; a null
        /// latestHash sends no hash headers at all.
        /// </summary>
        private static (Result<UserResponseInfo>, List<string>) Ask(int status, string body, bool checkResources = false, string latestHash = null)
        {
            EngineScenes.LoadSingletons();
            var handler = new RecordingHandler { CheckResources = checkResources };
            var server = new TestServer { Status = status, Reply = body };
            if (latestHash != null)
            {
                // The server names the latest resource databases in every reply.
                server.Headers["X-LATEST-BUNDLE-SQLITE-HASH"] = latestHash;
                server.Headers["X-LATEST-RESOURCE-SQLITE-HASH"] = latestHash;
                server.Headers["X-LATEST-RAWDATA-SQLITE-HASH"] = latestHash;
            }
            NetworkMaster.Instance.APIErrorHandler = handler;
            try
            {
                // UserCall.User, as UserManager.UserInfo sends it.
                var future = new Belretec.Network.API.Calls.UserCall(server.Client()).User().Call(true);
                // The future itself is returned as the result, so callers read Success, Error and
                // Result from it.
                EngineScenes.RunUntil(() => future.Done);
                return (future, handler.Outcomes);
            }
            finally
            {
                NetworkMaster.Instance.ResetAPIErrorHandler();
            }
        }

        [Fact]
        public void AnAnswerIsReadIntoItsModel()
        {
            var (result, outcomes) = Ask(200, "{\"resultCode\":1,\"entry\":{\"userInfo\":{\"id\":9,\"userName\":\"nine\"}}}");

            Assert.True(result.Success);
            Assert.Equal("nine", result.Result.userInfo.userName);
            Assert.Empty(outcomes);
        }

        [Fact]
        public void ARefusedAnswerBecomesAnAPIExceptionLeftToTheCaller()
        {
            // The enum is cast to its number so the body carries that code on an HTTP 200; the
            // expected outcome is an APIException holding the code and no handler callback.
            var (result, outcomes) = Ask(200, "{\"resultCode\":" + (int)ErrorCode.GoogleLinkNotFound + ",\"message\":\"no link\"}");

            Assert.Equal(ErrorCode.GoogleLinkNotFound, Assert.IsType<APIException>(result.Error).errorCode);
            Assert.Empty(outcomes);
        }

        /// <summary>
        /// Each row pairs an HTTP status and body with the single outcome string expected; the
        /// maintenance row shows url and message passed through, giving "maintenance /maintenance
        /// until noon".
        /// </summary>
        [Theory]
        [InlineData(400, "{\"resultCode\":53,\"message\":\"\"}", "banned")]
        [InlineData(400, "{\"resultCode\":54,\"message\":\"\"}", "newer client")]
        [InlineData(400, "{\"resultCode\":85,\"message\":\"linked\"}", "bad request 85 linked")]
        [InlineData(599, "{\"resultCode\":0,\"url\":\"/maintenance\",\"message\":\"until noon\"}", "maintenance /maintenance until noon")]
        [InlineData(500, "{\"resultCode\":0,\"message\":\"\"}", "server error")]
        public void AFailedRequestReachesTheErrorHandlerByItsStatusAndResultCode(int status, string body, string outcome)
        {
            var (result, outcomes) = Ask(status, body);

            Assert.True(result.HasError);
            Assert.Equal(new[] { outcome }, outcomes);
        }

        [Fact]
        public void AnAnswerNamingNewerResourcesSendsThePlayerToUpdateThem()
        {
            // A GET checks the resource hashes of its reply at once (ResourceCheckType.ImmediatelyCheck).
            var (result, outcomes) = Ask(200, "{\"resultCode\":1,\"entry\":{}}", checkResources: true, latestHash: "newer");

            // The caller receives a ResourceVersionError as well as the handler being told once.
            Assert.IsType<ResourceVersionError>(result.Error);
            Assert.Equal(new[] { "newer resource" }, outcomes);
        }

        [Fact]
        public void EachOfTwoRequestsInFlightChecksTheResourcesOfItsOwnAnswer()
        {
            EngineScenes.LoadSingletons();
            var handler = new RecordingHandler { CheckResources = true };
            var server = new LateServer();
            // The template is registered on the shared default Jsonizer, which the client built
            // here then uses to parse answers.
            var jsonizer = Jsonizer.Default;
            jsonizer.RegisterTemplate(new InfoTypeHintTemplate(jsonizer.Repo));
            var calls = new Belretec.Network.API.Calls.UserCall(new BelretecClient(server, jsonizer));
            NetworkMaster.Instance.APIErrorHandler = handler;
            try
            {
                // The player's data is asked for and a comment saved at once; the comment's answer
                // comes first and names the resources the player has, the data's names newer ones.
                var user = calls.User().Call(true);
                // NoCheck keeps the comment request from comparing hashes, so its empty hash
                // cannot fail it.
                var comment = calls.ModifyComment("hello").ResourceCheck(ResourceCheckType.NoCheck).Call(true);
                // The comment is answered first with an empty hash and the user request second
                // with "newer", so an error must attach to the request whose own reply named the
                // newer hash.
                server.Answer("/api/user/modify_comment", "");
                server.Answer("/api/user/user", "newer");
                EngineScenes.RunUntil(() => user.Done && comment.Done);

                var error = Assert.IsType<ResourceVersionError>(user.Error);
                // The error's response carries the GET for /api/user/user, proving it came from
                // the user request's answer and not the comment's.
                Assert.Equal("GET", error.response.request.method);
                Assert.Equal("/api/user/user", error.response.request.uri.ToString());
                Assert.True(comment.Success);
                Assert.Equal(new[] { "newer resource" }, handler.Outcomes);
            }
            finally
            {
                NetworkMaster.Instance.ResetAPIErrorHandler();
            }
        }

        [Fact]
        public void AFinishedRequestNoLongerWaitsForTheAPIToClose()
        {
            EngineScenes.LoadSingletons();
            var closeEvent = typeof(NetworkMaster).GetField("ApiCloseEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Counts the delegates subscribed to the private event, taking 0 when the field holds
            // null.
            Func<int> waiting = () => (closeEvent.GetValue(NetworkMaster.Instance) as Delegate)?.GetInvocationList().Length ?? 0;
            var server = new TestServer { Status = 200, Reply = "{\"resultCode\":1,\"entry\":{\"userInfo\":{\"id\":9,\"userName\":\"nine\"}}}" };
            var before = waiting();

            var future = new Belretec.Network.API.Calls.UserCall(server.Client()).User().Call(true);
            // Sending one request adds one subscriber; once it finishes the count must fall back
            // to the starting value.
            Assert.Equal(before + 1, waiting());
            EngineScenes.RunUntil(() => future.Done);

            Assert.True(future.Success);
            Assert.Equal(before, waiting());
        }
    }
}
