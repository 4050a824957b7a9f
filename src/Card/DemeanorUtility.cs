/*
 * Looks up, for a batch of cards, the weighted action tables of the given demeanors from the local
 * SQLite data, and draws one action from them. GetDemeanorsOwned maps owned-card ids to card ids
 * through the owned-cards cache and hands those card ids to GetDemeanors. GetDemeanors runs one
 * parameterised query over card personalities, personality priorities and demeanor rows. Results
 * come back as one DemeanorSet per id, whose GetAction draws an action by weight and falls back to
 * DefaultAction when the draw throws. The single-card GetAction methods wrap the batch calls with
 * one-element lists.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Sqlite;
using UnityEngine;

namespace Belretec.Card
{
    public partial class DemeanorUtility
    {
        /// <summary>
        /// Demeanor tables for one card: each demeanor maps action id to weight, and the entries
        /// are filled by GetDemeanors.
        /// </summary>
        public class DemeanorSet
        {
            public Dictionary<Demeanor, Dictionary<int, float>> dict;

            public DemeanorSet()
            {
                dict = new Dictionary<Demeanor, Dictionary<int, float>>();
            }

            /// <summary>
            /// A missing demeanor yields a new empty map that is not stored, so writing into it
            /// leaves the set unchanged.
            /// </summary>
            public Dictionary<int, float> Get(Demeanor demeanor)
            {
                if (dict.TryGetValue(demeanor, out var found))
                {
                    return found;
                }
                else
                {
                    return new Dictionary<int, float>();
                }
            }

            public int GetAction(Demeanor demeanor)
            {
                try
                {
                    // Any exception from the draw is logged as a warning and turned into
                    // DefaultAction, so callers always get an action id.
                    return WeightedRandomDrawer<int>.Draw(Get(demeanor));
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                    return DefaultAction;
                }

            }
        }

        private const string CardIdField = "cardId";
        private const string DemeanorIdField = "demeanorId";
        private const string PriorityField = "priority";
        private const string WeightField = "weight";
        private const string ActionField = "action";
        /// <summary>
        /// Action id returned when drawing from a demeanor's table throws.
        /// </summary>
        private const int DefaultAction = 0;

        public static int GetAction(long cardId, Demeanor demeanor)
        {
            // Runs a whole query for one card and one demeanor; looking up many cards through a
            // single GetDemeanors call needs only one query.
            return GetDemeanors(new List<long>() { cardId }, new List<Demeanor>() { demeanor })[cardId].GetAction(demeanor);
        }

        public static int GetActionOwned(long ownedCardId, Demeanor demeanor)
        {
            // The owned card must be in the owned-cards cache; otherwise GetDemeanorsOwned leaves
            // it out and this indexer throws KeyNotFoundException.
            return GetDemeanorsOwned(new List<long>() { ownedCardId }, new List<Demeanor>() { demeanor })[ownedCardId].GetAction(demeanor);
        }

        public static Dictionary<long, DemeanorSet> GetDemeanorsOwned(IEnumerable<long> ownedCardIds, IEnumerable<Demeanor> demeanors)
        {
            // Maps owned-card id to card id; a repeated owned id makes Add throw
            // ArgumentException, and ids not found in the cache are logged and left out of the
            // result.
            var ownedDictionary = new Dictionary<long, /* cardId */ long>();
            foreach (var ownedCardId in ownedCardIds)
            {
                var ownCardOption = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetById(ownedCardId);
                if (ownCardOption.IsEmpty)
                {
                    Debug.LogError($"Cannot find owned card info: {ownedCardId}");
                }
                else
                {
                    ownedDictionary.Add(ownedCardId, ownCardOption.Value.cardId);
                }
            }
            // Two owned cards with the same card id pass that card id twice; GetDemeanors
            // tolerates this, and both owned ids then share one DemeanorSet instance.
            var demeanorsDic = GetDemeanors(ownedDictionary.Values, demeanors);
            var retDic = new Dictionary<long, DemeanorSet>();
            foreach (var pair in ownedDictionary)
            {
                retDic.Add(pair.Key, demeanorsDic[pair.Value]);
            }
            return retDic;
        }

        /// <summary>
        /// Result is keyed by card id, with an entry for every card asked for. For each demeanor a
        /// card takes the actions of its personality with the highest priority among those that have
        /// rows for it, as a map from action id to weight.
        /// </summary>
        public static Dictionary<long, DemeanorSet> GetDemeanors(IEnumerable<long> cardIds, IEnumerable<Demeanor> demeanors)
        {
            // Copied to a list because the ids are enumerated twice, once for result entries and
            // once for query parameters.
            var cardIdList = new List<long>(cardIds);
            var demeanorIdList = new List<int>();
            foreach (var demeanor in demeanors)
            {
                // Demeanors are passed as their int values, which is what the demeanorId column is
                // compared with.
                demeanorIdList.Add((int)demeanor);
            }

            var retDic = new Dictionary<long, DemeanorSet>();
            foreach (var cardId in cardIdList)
            {
                // Indexer assignment rather than Add, so a repeated card id overwrites its entry
                // instead of throwing.
                retDic[cardId] = new DemeanorSet();
            }
            // With no cards or no demeanors the query is skipped, and each requested card keeps an
            // empty set.
            if (cardIdList.Count == 0 || demeanorIdList.Count == 0)
            {
                return retDic;
            }

            // Placeholders are numbered by position across both lists: two cards and one demeanor
            // give @p0 and @p1 for the cards and @p2 for the demeanor, with parameters [card0,
            // card1, demeanor].
            var parameters = new List<object>();
            var cardIdParameters = new List<string>();
            foreach (var cardId in cardIdList)
            {
                cardIdParameters.Add("@p" + parameters.Count);
                parameters.Add(cardId);
            }
            var demeanorIdParameters = new List<string>();
            foreach (var demeanorId in demeanorIdList)
            {
                demeanorIdParameters.Add("@p" + parameters.Count);
                parameters.Add(demeanorId);
            }
            // Each row is one action of one personality of one card for one demeanor; the
            // descending priority order is what the loop below relies on, while rows of equal
            // priority come in no set order.
            var sql = "SELECT CardPersonalityData.cardId AS " + CardIdField
                + ", MarionetteDemeanorData.demeanorId AS " + DemeanorIdField
                + ", PersonalityData.priority AS " + PriorityField
                + ", MarionetteDemeanorData.action AS " + ActionField
                + ", MarionetteDemeanorData.weight AS " + WeightField
                + " FROM CardPersonalityData"
                + " JOIN PersonalityData ON PersonalityData.id = CardPersonalityData.personalityId"
                + " JOIN MarionetteDemeanorData ON MarionetteDemeanorData.personalityId = CardPersonalityData.personalityId"
                + " WHERE CardPersonalityData.cardId IN (" + string.Join(", ", cardIdParameters) + ")"
                + " AND MarionetteDemeanorData.demeanorId IN (" + string.Join(", ", demeanorIdParameters) + ")"
                + " ORDER BY " + PriorityField + " DESC";

            // Rows come in falling priority: the first priority seen for a card and demeanor is the
            // one whose actions count.
            var chosenPriority = new Dictionary<KeyValuePair<long, int>, int>();
            // The using block disposes the reader once all rows are read.
            using (var reader = StorageRoot.Instance.Database.Database.ExecuteQuery(sql, parameters.ToArray()))
            {
                while (reader.Next())
                {
                    var cardId = GetCardId(reader);
                    var demeanorId = GetDemeanorId(reader);
                    var priority = reader.GetAsInt(PriorityField);
                    var key = new KeyValuePair<long, int>(cardId, demeanorId);
                    // Rows with a lower priority than the chosen one are skipped, while rows with
                    // the same priority are merged. Example: card 7, demeanor 2 with rows at
                    // priorities 5, 5 and 3 keeps both priority-5 rows and drops the 3.
                    if (chosenPriority.TryGetValue(key, out var chosen) && chosen != priority)
                    {
                        continue;
                    }
                    chosenPriority[key] = priority;

                    // The query returns only requested card ids, so this entry exists.
                    var demeanorSet = retDic[cardId];
                    var demeanor = (Demeanor)demeanorId;
                    if (!demeanorSet.dict.TryGetValue(demeanor, out var weights))
                    {
                        weights = new Dictionary<int, float>();
                        demeanorSet.dict.Add(demeanor, weights);
                    }
                    var pair = GetKeyValue(reader);
                    // If two kept rows name the same action, the later row's weight replaces the
                    // earlier one.
                    weights[GetAction(pair)] = GetCastedWeight(pair);
                }
            }
            return retDic;
        }

        private static long GetCardId(DataRow row)
        {
            return row.GetAsLong(CardIdField);
        }

        private static int GetDemeanorId(DataRow row)
        {
            return row.GetAsInt(DemeanorIdField);
        }

        private static KeyValuePair<int /* action */, int /* weight */> GetKeyValue(DataRow row)
        {
            // Key holds the action and Value the weight, both read as ints.
            return new KeyValuePair<int, int>(row.GetAsInt(ActionField), row.GetAsInt(WeightField));
        }

        private static int GetAction(KeyValuePair<int /* action */, int /* weight */> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// This returns Value, the weight, and not Key.
        /// </summary>
        private static int GetWeight(KeyValuePair<int /* action */, int /* weight */> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Same value as GetWeight, widened from int to float for the weight map.
        /// </summary>
        private static float GetCastedWeight(KeyValuePair<int /* action */, int /* weight */> pair)
        {
            return pair.Value;
        }
    }
}
