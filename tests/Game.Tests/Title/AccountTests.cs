using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Network;
using Belretec.User;
using Elrezo.Migrate;
using Game.Tests.Card;
using Game.Tests.Home;
using Xunit;

namespace Game.Tests.Title
{
    [Collection("Engine")]
    public class AccountTests
    {
        static bool hasNGWord;

        /// <summary>
        /// The card master, with one NG word added to it.
        /// </summary>
        private static void SetMaster()
        {
            CardMaster.SetPlayer();
            if (!hasNGWord)
            {
                var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database;
                new AutoTable(db).AutoCreate<NGWordData>();
                db.GetOperation<NGWordData>().Insert(new NGWordData { id = 1, word = "bad" });
                hasNGWord = true;
            }
        }

        [Fact]
        public void ANameIsRefusedWhenEmptyTooShortOrHoldingAnNGWord()
        {
            SetMaster();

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
            // J2: the tutorial's last step signs the player up with the stored name.
            SetMaster();
            var server = TitleServer.Start(new Dictionary<string, string>
            {
                { "/api/tutorial/tutorial_finish", "{\"id\":42,\"consumerKey\":\"key-42\",\"consumerSecret\":\"secret-42\",\"sessionKey\":\"session-42\"}" },
            });
            EngineScenes.Title();
            var data = TutorialStatusStorage.Instance.GetTutorialStatusData();
            data.userName = "captain";
            data.Save();
            bool? signedUp = null;

            UserConductor.Instance.SignUp(() => signedUp = true, () => signedUp = false);
            TitleServer.RunFramesUntil(() => signedUp.HasValue);

            Assert.True(signedUp);
            Assert.Equal(new[] { "/api/tutorial/tutorial_finish" }, server.Asked);
            var login = NetworkMaster.Instance.LoginData;
            Assert.Equal(42, login.UserId);
            Assert.Equal("key-42", login.ConsumerKey);
            Assert.Equal("session-42", login.SessionKey);
        }
    }
}
