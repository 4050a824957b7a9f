/*
 * Checks the user name rules and the sign-up that ends the tutorial. The first test seeds one NG
 * word and expects ValidateUserName to refuse an empty name, a two-character name and a name
 * holding that word, each with its own message. An accepted name gives an empty message. The
 * second test has the test server answer the tutorial finish with account JSON, stores a name,
 * signs up, and plays frames until either callback fires.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Network;
using Belretec.User;
using Game.Tests.Card;
using Xunit;

namespace Game.Tests.Title
{
    /// <summary>
    /// Runs in the xUnit collection shared with the other engine tests, so it never runs in
    /// parallel with them.
    /// </summary>
    [Collection("Engine")]
    public class AccountTests
    {
        [Fact]
        public void ANameIsRefusedWhenEmptyTooShortOrHoldingAnNGWord()
        {
            // "badboy" below contains this word, so it must be refused.
            CardMaster.SetMaster<NGWordStorage, NGWordData>(new NGWordData { id = 1, word = "bad" });

            Assert.False(UserUtility.ValidateUserName("", out var empty));
            Assert.Equal("名前を入力してください", empty);
            Assert.False(UserUtility.ValidateUserName("ab", out var tooShort));
            Assert.Equal("半角3〜20文字(全角2〜10文字)にしてください", tooShort);
            Assert.False(UserUtility.ValidateUserName("badboy", out var ngWord));
            Assert.Equal("NGワードが含まれています", ngWord);
            Assert.True(UserUtility.ValidateUserName("captain", out var good));
            Assert.Equal(string.Empty, good);
        }

        [Fact]
        public void SigningUpStoresTheAccountTheServerAnswers()
        {
            // The tutorial's last step signs the player up with the stored name.
            CardMaster.SetMaster<NGWordStorage, NGWordData>(new NGWordData { id = 1, word = "bad" });
            using var server = TestServer.Start();
            server.Answers["/api/tutorial/tutorial_finish"] = "{\"id\":42,\"consumerKey\":\"key-42\",\"consumerSecret\":\"secret-42\",\"sessionKey\":\"session-42\"}";
            EngineScenes.Open(ScenePath.Title);
            var data = TutorialStatusStorage.Instance.GetTutorialStatusData();
            data.userName = "captain";
            data.Save();
            // Stays null until one of the callbacks runs, which lets the wait tell "not yet" from
            // success or failure.
            bool? signedUp = null;

            UserConductor.Instance.SignUp(() => signedUp = true, () => signedUp = false);
            EngineScenes.RunUntil(() => signedUp.HasValue);

            Assert.True(signedUp);
            // Comparing the whole list also proves that no other request was sent.
            Assert.Equal(new[] { "/api/tutorial/tutorial_finish" }, server.Asked);
            var login = NetworkMaster.Instance.LoginData;
            Assert.Equal(42, login.UserId);
            Assert.Equal("key-42", login.ConsumerKey);
            Assert.Equal("session-42", login.SessionKey);
        }
    }
}
