/*
 * Response payload classes for several API calls, each marked with an InfoType attribute carrying
 * its own class name and exposing its data as public fields. Each class has a parameterless
 * constructor and a ToString that joins its fields into one line, and all but
 * AllGachasResponseInfo derive from ResponseInfoBase. AddExtendMaxOwnedCardResponseInfo also
 * pushes its user and treasure data into caches through UpdateCache. AllDecksResponseInfo keeps
 * its deck list searchable and replaceable by deck id, and GetDeckById and SetDeck share the same
 * private lookup.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Elrezo;
using UnityEngine;

namespace Belretec.Network.API.Models.Responses
{
    [InfoType("AddExtendMaxOwnedCardResponseInfo")]
    public class AddExtendMaxOwnedCardResponseInfo : ResponseInfoBase, IUserInfoUpdatable, IUserTreasureUpdatable
    {
        public UserInfo userInfo;
        public UserStatusInfo userStatusInfo;

        /// <summary>
        /// Leaves both fields null, so UpdateCache throws a NullReferenceException until
        /// userStatusInfo has been assigned.
        /// </summary>
        public AddExtendMaxOwnedCardResponseInfo()
        {
        }

        /// <summary>
        /// Stores the given references as they are, so later changes to those objects show through
        /// this response.
        /// </summary>
        public AddExtendMaxOwnedCardResponseInfo(UserInfo userInfo, UserStatusInfo userStatusInfo)
        {
            this.userInfo = userInfo;
            this.userStatusInfo = userStatusInfo;
        }

        public override string ToString()
        {
            // String concatenation renders a null field as an empty string, so a missing userInfo
            // prints as "userInfo: , " rather than failing.
            return "AddExtendMaxOwnedCardResponseInfo ( " +
                "userInfo: " + userInfo + ", " +
                "userStatusInfo: " + userStatusInfo + ")";
        }

        /// <summary>
        /// Hands userInfo to the user info cache first, then the treasure part of userStatusInfo to
        /// the treasure cache. userStatusInfo must be non-null because its userTreasureInfo member
        /// is read directly.
        /// </summary>
        public void UpdateCache()
        {
            this.UpdateUserInfoCache(userInfo);
            this.UpdateUserTreasureCache(userStatusInfo.userTreasureInfo);
        }
    }

    [InfoType("AllDecksResponseInfo")]
    public class AllDecksResponseInfo : ResponseInfoBase
    {
        /// <summary>
        /// Must be non-null before GetDeckById or SetDeck is called, since both iterate over it.
        /// </summary>
        public List<DeckInfo> decks;
        public AllDecksResponseInfo()
        {
        }
        public AllDecksResponseInfo(List<DeckInfo> decks)
        {
            this.decks = decks;
        }
        public override string ToString()
        {
            return "AllDecksResponseInfo ( " + "decks: " + decks + ")";
        }

        /// <summary>
        /// Never returns null for a missing id. With decks holding ids 1 and 2, GetDeckById(3) logs
        /// a warning and returns DeckInfo.EmptyDeck(3).
        /// </summary>
        public DeckInfo GetDeckById(long deckId)
        {
            var opt = GetDeckOptionById(deckId);
            if (opt.IsDefined) return opt.Get();
            return DeckInfo.EmptyDeck(deckId);
        }

        /// <summary>
        /// Scans in list order and returns the first deck whose selfDeckId matches, so later decks
        /// with the same id are never found. A miss logs a warning before returning None.
        /// </summary>
        private Option<DeckInfo> GetDeckOptionById(long deckId)
        {
            foreach (var deck in decks)
            {
                if (deck.selfDeckId == deckId) return new Some<DeckInfo>(deck);
            }

            Debug.LogWarning("###");
            return new None<DeckInfo>();
        }
        /// <summary>
        /// Replaces any deck with the same selfDeckId, or adds a new one, always placing it last.
        /// With ids [1, 2, 3], SetDeck for id 1 removes the old deck 1 and appends the new one,
        /// giving [2, 3, 1]. A new id is simply appended, and the lookup logs a warning.
        /// </summary>
        public void SetDeck(DeckInfo deckInfo)
        {
            var opt = GetDeckOptionById(deckInfo.selfDeckId);
            // Removes only the first match that the lookup found, so any further decks sharing
            // that id stay in the list.
            if (opt.IsDefined) decks.Remove(opt.Get());
            decks.Add(deckInfo);
        }
    }

    [InfoType("AllEventsResponseInfo")]
    public class AllEventsResponseInfo : ResponseInfoBase
    {
        public AllEventInfo eventInfo;

        public AllEventsResponseInfo()
        {
        }

        public AllEventsResponseInfo(AllEventInfo eventInfo)
        {
            this.eventInfo = eventInfo;
        }

        public override string ToString()
        {
            return "AllEventsResponseInfo ( " +
                "eventInfo: " + eventInfo + ")";
        }
    }

    /// <summary>
    /// Derives from InfoBase instead of ResponseInfoBase, unlike the other response classes here.
    /// </summary>
    [InfoType("AllGachasResponseInfo")]
    public class AllGachasResponseInfo : InfoBase
    {
        public List<GachaInfo> gachas;

        public AllGachasResponseInfo()
        {
        }

        public AllGachasResponseInfo(List<GachaInfo> gachas)
        {
            this.gachas = gachas;
        }

        public override string ToString()
        {
            return "AllGachasResponseInfo ( " +
                "gachas: " + gachas + ")";
        }
    }

    [InfoType("BattleApiEventConflictResponseInfo")]
    public class BattleApiEventConflictResponseInfo : ResponseInfoBase
    {
        /// <summary>
        /// Carries no data, so only its InfoType and class identify this response.
        /// </summary>
        public BattleApiEventConflictResponseInfo()
        {
        }

        public override string ToString()
        {
            return "BattleApiEventConflictResponseInfo ( " + ")";
        }
    }

    [InfoType("BattleApiEventsResponseInfo")]
    public class BattleApiEventsResponseInfo : ResponseInfoBase
    {
        public long maxId;
        public List<BattleApiEventInfo> battleApiEventInfos;

        public BattleApiEventsResponseInfo()
        {
        }

        /// <summary>
        /// Keeps the given list reference rather than copying its elements.
        /// </summary>
        public BattleApiEventsResponseInfo(long maxId, List<BattleApiEventInfo> battleApiEventInfos)
        {
            this.maxId = maxId;
            this.battleApiEventInfos = battleApiEventInfos;
        }

        public override string ToString()
        {
            return "BattleApiEventsResponseInfo ( " +
                "maxId: " + maxId + ", " +
                "battleApiEventInfos: " + battleApiEventInfos + ")";
        }
    }

    [InfoType("BattleEventRankingResponseInfo")]
    public class BattleEventRankingResponseInfo : ResponseInfoBase
    {
        /// <summary>ランキング情報。</summary>
        public List<BattleEventRankingUserInfo> ranking;

        public DateTime time;

        public BattleEventRankingResponseInfo()
        {
        }

        /// <summary>
        /// Stores the ranking list and the time exactly as passed in.
        /// </summary>
        public BattleEventRankingResponseInfo(List<BattleEventRankingUserInfo> ranking, DateTime time)
        {
            this.ranking = ranking;
            // DateTime is a value type, so this field holds its own copy of the time.
            this.time = time;
        }

        public override string ToString()
        {
            return "BattleEventRankingResponseInfo ( " +
                "ranking: " + ranking + ", " +
                "time: " + time + ")";
        }
    }

    [InfoType("BattleEventRecordsResponseInfo")]
    public class BattleEventRecordsResponseInfo : ResponseInfoBase
    {
        public List<BattleEventRecordInfo> recordInfo;

        public BattleEventRecordsResponseInfo()
        {
        }

        public BattleEventRecordsResponseInfo(List<BattleEventRecordInfo> recordInfo)
        {
            this.recordInfo = recordInfo;
        }

        public override string ToString()
        {
            return "BattleEventRecordsResponseInfo ( " +
                "recordInfo: " + recordInfo + ")";
        }
    }

    [InfoType("BattlePairingAcceptResponseInfo")]
    public class BattlePairingAcceptResponseInfo : ResponseInfoBase
    {
        public bool firstFlg;
        public BattlePairingOpponentInfo battlePairingOpponentInfo;

        public BattlePairingAcceptResponseInfo()
        {
        }

        /// <summary>
        /// Stores the flag and the opponent object exactly as passed in.
        /// </summary>
        public BattlePairingAcceptResponseInfo(bool firstFlg, BattlePairingOpponentInfo battlePairingOpponentInfo)
        {
            this.firstFlg = firstFlg;
            this.battlePairingOpponentInfo = battlePairingOpponentInfo;
        }

        public override string ToString()
        {
            return "BattlePairingAcceptResponseInfo ( " +
                "firstFlg: " + firstFlg + ", " +
                "battlePairingOpponentInfo: " + battlePairingOpponentInfo + ")";
        }
    }

    [InfoType("BattlePairingCancelResponseInfo")]
    public class BattlePairingCancelResponseInfo : ResponseInfoBase
    {
        public BattlePairingCancelResponseInfo()
        {
        }

        public override string ToString()
        {
            return "BattlePairingCancelResponseInfo ( " + ")";
        }
    }

    [InfoType("BattlePairingRequestResponseInfo")]
    public class BattlePairingRequestResponseInfo : ResponseInfoBase
    {
        public long battleId;
        public int seed;

        public BattlePairingRequestResponseInfo()
        {
        }

        /// <summary>
        /// Stores the battle id and the seed exactly as received.
        /// </summary>
        public BattlePairingRequestResponseInfo(long battleId, int seed)
        {
            this.battleId = battleId;
            this.seed = seed;
        }

        public override string ToString()
        {
            return "BattlePairingRequestResponseInfo ( " +
                "battleId: " + battleId + ", " +
                "seed: " + seed + ")";
        }
    }
}
