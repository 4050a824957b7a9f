using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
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
        /// Per-card behaviour table: for each demeanor, a map from action id to its draw weight.
        /// </summary>
        public class DemeanorSet
        {
            public Dictionary<Demeanor, Dictionary<int, float>> dict;

            public DemeanorSet()
            {
                dict = new Dictionary<Demeanor, Dictionary<int, float>>();
            }

            /// <summary>
            /// Never returns null; an unknown demeanor yields a fresh empty map, so callers may
            /// read it without checking.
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

            /// <summary>
            /// Picks one action by weighted random draw. Any exception from the drawer, such as one
            /// thrown for an empty table, is logged as a warning and DefaultAction (0) is returned
            /// instead.
            /// </summary>
            public int GetAction(Demeanor demeanor)
            {
                try
                {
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
        private const int DefaultAction = 0;

        public static int GetAction(long cardId, Demeanor demeanor)
        {
            // Throws KeyNotFoundException if GetDemeanors returns no entry for cardId.
            return GetDemeanors(new List<long>() { cardId }, new List<Demeanor>() { demeanor })[cardId].GetAction(demeanor);
        }

        public static int GetActionOwned(long ownedCardId, Demeanor demeanor)
        {
            return GetDemeanorsOwned(new List<long>() { ownedCardId }, new List<Demeanor>() { demeanor })[ownedCardId].GetAction(demeanor);
        }

        /// <summary>
        /// Result is keyed by owned card id. Owned ids missing from the cache are logged and left
        /// out, so the result can hold fewer keys than the input. A duplicated owned id makes
        /// Dictionary.Add throw.
        /// </summary>
        public static Dictionary<long, DemeanorSet> GetDemeanorsOwned(IEnumerable<long> ownedCardIds, IEnumerable<Demeanor> demeanors)
        {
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
            // Several owned cards can share one card id, so the values may repeat.
            var demeanorsDic = GetDemeanors(ownedDictionary.Values, demeanors);
            var retDic = new Dictionary<long, DemeanorSet>();
            foreach (var pair in ownedDictionary)
            {
                // Throws if GetDemeanors returned nothing for this card id.
                retDic.Add(pair.Key, demeanorsDic[pair.Value]);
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
            return new KeyValuePair<int, int>(row.GetAsInt(ActionField), row.GetAsInt(WeightField));
        }

        /// <summary>
        /// Key is the action id and Value is the weight, as GetKeyValue builds it.
        /// </summary>
        private static int GetAction(KeyValuePair<int /* action */, int /* weight */> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// This returns Key, the action id, and not Value.
        /// </summary>
        private static int GetWeight(KeyValuePair<int /* action */, int /* weight */> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Returns the weight (Value) as a float for the weighted drawer; for example, a weight of
        /// 30 becomes 30f.
        /// </summary>
        private static float GetCastedWeight(KeyValuePair<int /* action */, int /* weight */> pair)
        {
            return (float)pair.Value;
        }
    }
}
