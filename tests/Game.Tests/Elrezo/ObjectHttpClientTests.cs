/*
 * Checks the object HTTP client against a dummy client that answers registered path patterns and
 * against a test server with a settable status. A small subclass picks the entry member out of
 * each reply body and records every response passed to its error handler, so the tests can see
 * both the typed result and what the handler received.
 */
using System.Collections.Generic;
using Belretec.Common.Storage;
using Elrezo.Core;
using Elrezo.Http;
using Elrezo.Http.Dummy;
using Elrezo.Json;
using Xunit;

namespace Game.Tests.Elrezo
{
    public class ObjectHttpClientTests
    {
        // the program's own subclass (BelretecObjectHttpClient) picks "entry" out the same way
        class EntryClient : ObjectHttpClient
        {
            public List<Response> handled = new List<Response>();

            public EntryClient(HttpClient client) : base(client, Jsonizer.Default) { }

            /// <summary>
            /// The reply body arrives as a dictionary; only its entry member is read into the
            /// requested type.
            /// </summary>
            public override object ExtractDataElement(object responseBodyJsonObject)
            {
                return ((Dictionary<string, object>)responseBodyJsonObject)["entry"];
            }

            public override void HandleError(Response r)
            {
                handled.Add(r);
            }
        }

        [Fact]
        public void AReplyIsReadIntoTheRequestedClassAndAnUnknownPathFails()
        {
            var dummy = new DummyHttpClient();
            // The pattern is anchored at both ends, so only this exact path and query match.
            dummy.Register("^/league\\?id=2$", "{\"resultCode\":1,\"entry\":[{\"id\":2,\"name\":\"Silver\",\"lowerBoundRate\":100,\"isBeginner\":false,\"castleId\":6}]}");

            // The path and the id/2 pair are joined into /league?id=2, which the pattern matches.
            var leagues = new EntryClient(dummy).Get<List<LeagueData>>("/league", "id", "2").Get(5f);

            var silver = Assert.Single(leagues);
            Assert.Equal(2, silver.id);
            Assert.Equal("Silver", silver.name);
            Assert.Equal(100, silver.lowerBoundRate);
            Assert.Equal(6, silver.castleId);

            var missing = new EntryClient(dummy).Get<LeagueData>("/league?id=3");
            // An unregistered path fails at once, and the error message names the path.
            Assert.True(missing.Done);
            Assert.Contains("/league?id=3", missing.Error.Message);
        }

        [Fact]
        public void ClientAndServerErrorsFailTheFutureAfterTheHandlerSeesThem()
        {
            var server = new TestServer { Status = 404, Reply = "{\"resultCode\":9}" };
            var client = new EntryClient(server);

            var clientError = Assert.IsType<NetworkException>(client.Post<LeagueData>("/404").Wait(5f).Error);
            Assert.Equal(404, clientError.httpStatusCode);
            server.Status = 503;
            var serverError = Assert.IsType<InternalServerError>(client.Post<LeagueData>("/503", new LeagueData()).Wait(5f).Error);
            Assert.Equal("{\"resultCode\":9}", serverError.responseBody);
            // The handler saw both failures, in order, before the futures failed.
            Assert.Equal(new[] { 404, 503 }, client.handled.ConvertAll(r => r.status));
        }
    }
}
