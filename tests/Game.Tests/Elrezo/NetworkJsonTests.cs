/*
 * Checks the JSON setup used for network models. With the type-hint template registered, each
 * model is written with an infoType field naming its class, and reading into a base type yields
 * the class that the hint names. An unknown hint still reads into the requested type, malformed
 * text raises FormatException, and the offline client answers a known API path with canned JSON.
 */
using System;
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Json;
using Xunit;

namespace Game.Tests.Elrezo
{
    public class NetworkJsonTests
    {
        // as NetworkMaster.InitJsonizer sets it up
        static Jsonizer HintedJsonizer()
        {
            var jsonizer = Jsonizer.Default;
            jsonizer.RegisterTemplate(new InfoTypeHintTemplate(jsonizer.Repo));
            return jsonizer;
        }

        [Fact]
        public void AResponseIsReadBackAsTheTypeItsHintNames()
        {
            var jsonizer = HintedJsonizer();
            // The body holds quotes and a newline, so the round trip also checks escaping; the
            // text and the times must come back unchanged.
            var sent = new NewsListResponseInfo(new List<NewsInfo> {
                new NewsInfo(3, 2, "メンテナンス", "a \"quoted\"\nbody", string.Empty, new DateTime(2024, 3, 5, 9, 7, 0), new DateTime(2024, 3, 6, 0, 0, 0))
            });

            var json = jsonizer.ToJson(sent);
            Assert.Contains("\"infoType\":\"NewsListResponseInfo\"", json);
            Assert.Contains("\"infoType\":\"NewsInfo\"", json);

            var read = Assert.IsType<NewsListResponseInfo>(jsonizer.FromJson<ResponseInfoBase>(json));
            var news = Assert.Single(read.newsList);
            Assert.Equal(3, news.id);
            Assert.Equal("メンテナンス", news.title);
            Assert.Equal("a \"quoted\"\nbody", news.body);
            Assert.Equal(new DateTime(2024, 3, 5, 9, 7, 0), news.beginTimeToShow);
        }

        [Fact]
        public void AnUnknownHintOrMalformedTextIsNotTakenForAModel()
        {
            var jsonizer = HintedJsonizer();
            var read = jsonizer.FromJson<UserResponseInfo>("{\"infoType\":\"NoSuchInfo\",\"userInfo\":{\"id\":9}}");
            Assert.Equal(9, read.userInfo.id);
            // The first text is missing its closing brace, and the second is an array where an
            // object is expected.
            Assert.Throws<FormatException>(() => jsonizer.FromJson<UserResponseInfo>("{\"userInfo\":{\"id\":9}"));
            Assert.Throws<FormatException>(() => jsonizer.FromJson<UserResponseInfo>("[1, 2]"));
        }

        [Fact]
        public void TheOfflineClientAnswersAKnownPathAndRefusesAnUnknownOne()
        {
            var client = new DummyBelretecHttpClient(1);
            client.apiLagTimeMillisecounds = 0;

            var reply = (Dictionary<string, object>)Jsonize.Deserialize(client.Get("/api/user/user").Get(5f).Text);
            // Numbers deserialize as long, so the result code is compared with 1L; the entry is
            // then read into the model through the hinted jsonizer.
            Assert.Equal(1L, reply["resultCode"]);
            var user = (UserResponseInfo)HintedJsonizer().FromJsonObject(typeof(UserResponseInfo), reply["entry"]);
            Assert.Equal("belretec", user.userInfo.userName);

            Assert.ThrowsAny<Exception>(() => client.Get("/api/no/such/path"));
        }
    }
}
