using System.Linq;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Json;
using Xunit;

namespace Game.Tests.Network
{
    public class ResponseRoutingTests
    {
        [Fact]
        public void EveryModelIsRegisteredUnderItsOwnClassName()
        {
            // The registry throws on a model without [InfoType] or on a hint used twice; a hint that differs from
            // the class name cannot be read back (Models.cs).
            var template = new InfoTypeHintTemplate(Jsonizer.Default.Repo);
            foreach (var type in template.Classes)
            {
                Assert.Equal(type.Name, template.TypeToHint(type));
                Assert.Equal(type, template.HintToType(type.Name));
            }
            Assert.Null(template.HintToType("NoSuchResponseInfo"));
        }

        [Fact]
        public void TheMultiCallHandsEachResultOnlyToTheRequestOfItsType()
        {
            // The caches batch their requests into /api/multi/wrapped_sequential; the answers come back
            // as one list of hinted results, and MultiManager offers each to every request.
            EngineScenes.LoadSingletons();
            var server = new TestServer();
            server.Answers["/api/multi/wrapped_sequential"] = "{\"infoType\":\"WrappedSequentialResponseInfo\",\"results\":["
                + "{\"infoType\":\"UserStatusResponseInfo\",\"userStatusInfo\":{\"infoType\":\"UserStatusInfo\",\"userTreasureInfo\":{\"infoType\":\"UserTreasureInfo\",\"gold\":300,\"gem\":5,\"freeGem\":5,\"paidGem\":0,\"items\":[]},\"boosts\":[]}},"
                + "{\"infoType\":\"StatusesResponseInfo\",\"statuses\":[{\"infoType\":\"MissionStatusInfo\",\"id\":4,\"missionId\":40,\"status\":1,\"progress\":[]}]}"
                + "]}";

            UserStatusResponseInfo status = null;
            StatusesResponseInfo missions = null;
            var statusCalls = 0;
            var routine = new MultiManager(server.Client()).WrappedSequentialCR(
                new UserManager(null).makeUserStatusRequestInfo().OnSuccess(r => { status = r; statusCalls++; }),
                new MissionManager(null).makeStatusesRequestInfo().OnSuccess(r => missions = r),
                new UserCardManager(null).makeOwnedCardsRequestInfo().OnSuccess(r => Assert.Fail("no owned cards were answered")));
            EngineScenes.RunUntil(() => !routine.MoveNext());

            Assert.Equal(1, statusCalls);
            Assert.Equal(300, status.userStatusInfo.userTreasureInfo.gold);
            Assert.Equal(40L, missions.statuses.Single().missionId);
        }
    }
}
