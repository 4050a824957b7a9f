/*
 * Caches the rows of one database table per data type, as a component added to the scene's
 * StorageRoot object and reached through the static Instance. Rows arrive two ways. GetDataById
 * fetches a single row by primary key and caches it. GetAll and GetAllDataDictionary load the
 * whole table once, sort it and mark the cache complete, so later misses return None without a
 * query. dataList and dataDictionary must hold the same rows, and Clear resets both together with
 * the loaded flag. The protected query helpers build a SQL Where clause from field-to-id lists and
 * return rows that are not cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

namespace Belretec.Common.Storage
{
    /// <summary>
    /// TStorage names the concrete subclass itself, so Instance is typed to it.
    /// </summary>
    public class BaseStorage<TStorage, TData> : MonoBehaviour
        where TStorage : BaseStorage<TStorage, TData>
        where TData : BaseStorageData, new()
    {
        /// <summary>
        /// Holds rows in load order, or sorted after a full load; GetAll returns this list itself,
        /// so callers see and can change the cache.
        /// </summary>
        protected List<TData> dataList = new List<TData>();
        /// <summary>
        /// Holds the same rows keyed by id; every add and Clear keep it in step with dataList.
        /// </summary>
        protected Dictionary<long, TData> dataDictionary = new Dictionary<long, TData>();

        /// <summary>
        /// Created on first access by adding a TStorage component to StorageRoot's game object; if
        /// that yields null, an error is logged, null is returned, and the next access tries again.
        /// </summary>
        private static TStorage instance;
        public static TStorage Instance { get {
                if (instance != null) return instance;

                instance = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.gameObject.AddComponent<TStorage>();
                if (instance != null) return instance;
                Debug.LogError("can't create storage object: " + typeof(TStorage).Name);
                return instance;
            } }

        /// <summary>
        /// Set only when LoadAll finishes; it turns a dictionary miss into None instead of a
        /// database lookup.
        /// </summary>
        protected bool isAllDataLoaded = false;

        /// <summary>
        /// Runs once, after a full load; subclasses override it to choose another order.
        /// </summary>
        protected virtual void Sort(List<TData> list)
        {
            list.Sort(new ComparerById());
        }

        class ComparerById : IComparer<TData>
        {
            public int Compare(TData model1, TData model2)
            {
                // Sorts ascending by id: ids 4 and 9 give -5, so 4 sorts first.
                return (int)(model1.id - model2.id);
            }
        }

        /// <summary>
        /// Also makes the next GetAll or dictionary miss go back to the database.
        /// </summary>
        public virtual void Clear()
        {
            this.isAllDataLoaded = false;
            this.dataList.Clear();
            this.dataDictionary.Clear();
        }

        public virtual Elrezo.Option<TData> GetDataById(long id)
        {
            // There are three cases. A cached row returns Some. A miss after a full load returns
            // None without a query. Otherwise the row is read by primary key and, if found, added
            // to both collections so later calls hit the cache.
            var e = this.dataDictionary.ContainsKey(id);
            return e
                ? Elrezo.Option<TData>.Some(this.dataDictionary[id])
                : this.isAllDataLoaded
                    ? Elrezo.Option<TData>.None()
                    : ((System.Func<Elrezo.Option<TData>>)(() => {
                        var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database;
                        var o = db.GetOperation<TData>();
                        var m = o.GetByPK(id);
                        return m == null
                            ? Elrezo.Option<TData>.None()
                            : ((System.Func<Elrezo.Option<TData>>)(() => {
                                // Appended unsorted; a later full load clears these entries before
                                // replacing them with the sorted table.
                                this.dataList.Add(m);
                                this.AddDataToDictionary(m);
                                return Elrezo.Option<TData>.Some(m);
                            }))();
                    }))();
        }

        protected virtual void AddDataToDictionary(TData data)
        {
            // Dictionary.Add throws on a duplicate id, so two rows sharing one id stop the load.
            this.dataDictionary.Add(data.id, data);
        }

        public virtual List<TData> GetAll()
        {
            // The sort runs only on the loading call; later calls get the already sorted list.
            if (this.isAllDataLoaded) return this.dataList;

            this.LoadAll();
            this.Sort(this.dataList);
            return this.dataList;
        }

        public virtual Dictionary<long, TData> GetAllDataDictionary()
        {
            // Loads and sorts the list as well, so a later GetAll sees sorted rows; the dictionary
            // itself has no order.
            if (this.isAllDataLoaded) return this.dataDictionary;

            this.LoadAll();
            this.Sort(this.dataList);
            return this.dataDictionary;
        }

        protected virtual void LoadAll()
        {
            if (this.isAllDataLoaded) return;

            // Drops rows fetched one at a time by GetDataById, so adding the full table causes no
            // duplicate keys.
            this.Clear();
            var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database;
            var o = db.GetOperation<TData>();
            // The operation's list becomes the cache itself and is not sorted here; callers that
            // need order go through GetAll.
            this.dataList = o.GetAll();

            foreach (var model in this.dataList)
                this.AddDataToDictionary(model);

            this.isAllDataLoaded = true;
        }

        protected List<TData> GetDataByOtherTableCondition(Dictionary<string, List<long>> otherTableFieldAndIdListPairs)
        {
            // Any field with an empty id list yields an empty result with no query, since no row
            // could match it.
            return otherTableFieldAndIdListPairs.Values.Any(list => list.IsNullOrEmpty())
                ? new List<TData>()
                : ((System.Func<List<TData>>)(() => {
                    // For {cardId: [3, 5]} on CardAppearanceData the query becomes Select * From
                    // CardAppearanceData Where cardId In (3,5).
                    var conditions = this.GetConditions(otherTableFieldAndIdListPairs);

                    var sql = new StringBuilder("Select * From ");
                    sql.Append(typeof(TData).Name);

                    // An empty dictionary gives no conditions, so the whole table is read.
                    if (!conditions.IsNullOrEmpty())
                    {
                        sql.Append(" Where ");
                        sql.Append(conditions);
                    }

                    var query = sql.ToString();

                    var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database.Database;
                    // The reader is disposed by using; each row is converted into a fresh list
                    // that is never added to the cache.
                    using (var reader = db.ExecuteQuery(query))
                    {
                        var operation = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database.GetOperation<TData>();
                        var converter = operation.Converter;
                        var list = new List<TData>();
                        while (reader.Next())
                        {
                            list.Add(converter.FromRow(reader));
                        }
                        return list;
                    }
                }))();
        }

        string GetConditions(Dictionary<string, List<long>> otherTableFieldAndIdListPairs)
        {
            // Joins each field's condition with AND: two fields give a=1 AND b In (2,3).
            var str = new StringBuilder();
            var andSeparator = " AND ";

            foreach (var otherTableFieldAndIdListPair in otherTableFieldAndIdListPairs)
            {
                var condition = this.GetCondition(otherTableFieldAndIdListPair);
                if (condition.IsNullOrEmpty()) continue;
                str.Append(condition);
                str.Append(andSeparator);
            }
            // 最後の AND はいらないので消す
            if (0 < str.Length)
                str.Remove(str.Length - andSeparator.Length, andSeparator.Length);

            return str.ToString();
        }

        string GetCondition(KeyValuePair<string, List<long>> otherTableFieldAndIdListPair)
        {
            var fieldName = otherTableFieldAndIdListPair.Key;
            var idList = otherTableFieldAndIdListPair.Value;
            // Empty lists yield no condition and GetConditions skips them; one id uses equality,
            // several use In.
            if (idList.IsNullOrEmpty()) return string.Empty;
            if (idList.Count == 1) return "{0}={1}".Fmt(fieldName, idList[0]);

            var str = new StringBuilder(otherTableFieldAndIdListPair.Key);
            str.Append(" In (");
            var comma = ",";

            foreach (var id in idList)
            {
                str.Append(id);
                str.Append(comma);
            }
            // 最後の , はいらないので消す
            str.Remove(str.Length - comma.Length, comma.Length);

            str.Append(")");

            return str.ToString();
        }

        /// <summary>
        /// Returns rows whose given field equals one id, e.g. cardId=7.
        /// </summary>
        protected List<TData> GetDataByOtherTableId(
            long otherTableId,
            string otherTableIdFieldName
        )
        {
            var otherTableFieldAndIdListPairs = new Dictionary<string, List<long>>();
            otherTableFieldAndIdListPairs.Add(otherTableIdFieldName, new List<long> { otherTableId });
            return this.GetDataByOtherTableCondition(otherTableFieldAndIdListPairs);
        }

        /// <summary>
        /// An empty id list returns an empty list without querying.
        /// </summary>
        protected List<TData> GetDataByOtherTableIds(
            List<long> otherTableIds,
            string otherTableIdFieldName
        )
        {
            var otherTableFieldAndIdListPairs = new Dictionary<string, List<long>>();
            otherTableFieldAndIdListPairs.Add(otherTableIdFieldName, otherTableIds);
            return this.GetDataByOtherTableCondition(otherTableFieldAndIdListPairs);
        }

    }
}
