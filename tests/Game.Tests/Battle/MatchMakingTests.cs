/*
 * Runs the random-match path of MatchMakingRootMulti against a TestServer. GetArgPre picks the
 * league battle type and the last used deck. LoadBattle then sends the pairing request and the
 * accept, and fills the battle argument from the answers. Setup writes CardMaster masters, the
 * user and deck caches and the last-use storage first. The server records the paths asked and the
 * bodies sent, in order, for the assertions.
 */
using System.Collections.Generic;
using Belretec.Battle;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.MatchMaking;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Game.Tests.Card;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    /// <summary>
    /// Shares the "Shop caches" xUnit collection with the other test classes that write CardMaster
    /// data and static caches.
    /// </summary>
    [Collection("Shop caches")]
    public class MatchMakingTests
    {
        /// <summary>
        /// The decks use the self formation and the opponent's answer names the other, so each
        /// side's layout comes from its own positions.
        /// </summary>
        private const long SelfFormation = 1, OpponentFormation = 2;

        private static FormationPositionData Position(long id, long formationId, int layoutOrder, int color, int x, int y)
        {
            return new FormationPositionData { id = id, formationId = formationId, layoutOrder = layoutOrder, defaultColor = color, x = x, y = y };
        }

        [Fact]
        public void ARandomMatchSendsTheLastUsedDeckAndBuildsTheBattleFromTheServersPairing()
        {
            // The versus deck select opens the waiting screen with GetArgPre, and LoadBattle pairs.
            CardMaster.SetPlayer();
            CardMaster.SetMaster<FormationPositionStorage, FormationPositionData>(
                Position(1, SelfFormation, 0, (int)UnitColor.Red, 2, 0), Position(2, SelfFormation, 1, (int)UnitColor.Blue, 3, 0),
                Position(3, OpponentFormation, 0, (int)UnitColor.Red, 1, 1), Position(4, OpponentFormation, 1, (int)UnitColor.Blue, 4, 1));
            // League 2 starts at rate 10 with a 15-second turn and AI parameters 7. The user's
            // rate 3 falls in league 1, and the opponent's answer places it in league 2.
            CardMaster.SetMaster<LeagueStorage, LeagueData>(
                new LeagueData { id = 1, lowerBoundRate = 0, turnTime = 20 }, new LeagueData { id = 2, lowerBoundRate = 10, turnTime = 15, aiParameterId = 7 });
            UserInfoCache.Instance.Set(new UserResponseInfo(new UserInfo { rate = 3 }));
            DecksCache.Instance.Set(new AllDecksResponseInfo(new List<DeckInfo>
            {
                new DeckInfo(1, "first", SelfFormation, new List<DeckCardInfo> { new DeckCardInfo((int)UnitColor.Red, CardMaster.Owned) }),
                new DeckInfo(2, "last used", SelfFormation, new List<DeckCardInfo>
                {
                    new DeckCardInfo((int)UnitColor.Blue, CardMaster.OwnedOther), new DeckCardInfo((int)UnitColor.Red, CardMaster.OwnedRare),
                }),
            }));
            // Deck 2 is saved as the last used battle deck, so GetArgPre picks it over deck 1.
            LastUseDeckStorage.Instance.Save(new LastUseDeckData(LastUseDeckData.Battle, 2));
            // The using declaration disposes the server when the test ends.
            using var server = TestServer.Start();
            // The request answer supplies battle id 77 and seed 1234, which end up in the
            // argument.
            server.Answers["/api/battle/battle_pairing_request"] = new BattlePairingRequestResponseInfo(77, 1234);
            server.Answers["/api/battle/battle_pairing_accept"] = new BattlePairingAcceptResponseInfo(false, new BattlePairingOpponentInfo(9, "rival", 12,
                new List<CaptainColorOpponentInfo> { new CaptainColorOpponentInfo((int)UnitColor.Blue, CardMaster.Hero, 40, 1, 0) }, OpponentFormation));

            var root = new GameObject("MatchMaking").AddComponent<MatchMakingRootMulti>();
            var arg = root.GetArgPre();
            Assert.Equal(BattleType.League, arg.battleType);
            Assert.Equal(2, arg.selfDeck.selfDeckId);
            Assert.Equal(BattleType.Room, new GameObject("Room").AddComponent<MatchMakingRootRoom>().GetArgPre().battleType);

            var paired = false;
            // LoadBattle runs as a coroutine; RunUntil runs the engine's scenes until its callback
            // has fired.
            root.StartCoroutine(root.LoadBattle(arg, () => paired = true));
            EngineScenes.RunUntil(() => paired);

            Assert.True(paired);
            // Exactly two calls must be made, the request before the accept.
            Assert.Equal(new[] { "/api/battle/battle_pairing_request", "/api/battle/battle_pairing_accept" }, server.Asked);
            var sent = server.Sent[0];
            Assert.Contains("\"deckName\":\"last used\"", sent);
            // Each deck card is sent with the layout order of its colour's formation position:
            // blue gets 1 and red 0, although blue comes first in the deck.
            Assert.Contains("\"color\":" + (int)UnitColor.Blue + ",\"ownedCardId\":" + CardMaster.OwnedOther + ",\"layoutOrder\":1", sent);
            Assert.Contains("\"color\":" + (int)UnitColor.Red + ",\"ownedCardId\":" + CardMaster.OwnedRare + ",\"layoutOrder\":0", sent);
            // The accept call carries the battle id taken from the request's answer.
            Assert.Contains("\"battleId\":77", server.Sent[1]);

            Assert.Equal(77, arg.battleId);
            Assert.Equal(1234, arg.randomSeed);
            Assert.False(arg.playerIsLeft);
            Assert.Equal("rival", arg.opponentName);
            Assert.Equal(CardMaster.Hero, Assert.Single(arg.opponentCaptainInfos).cardId);
            Assert.Equal(new Square.SquareLoc(4, 1), arg.opponentInitPlacements[UnitColor.Blue]);
            // The opponent's league gives the AI parameters; the shorter of both leagues' turn times applies.
            Assert.Equal(7, arg.aiParameterId);
            // The shorter turn time wins: min(20, 15) = 15.
            Assert.Equal(15, arg.turnTime);
        }
    }
}
