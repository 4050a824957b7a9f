/*
 * Generic store that maps long ids to objects for an island repository, built on
 * IslandSingletonMonoBehaviour. Get returns an Option instead of null, Set refuses duplicate ids,
 * and Remove and Clear are virtual so subclasses can release the objects they remove.
 */
using Belretec.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Elrezo;

namespace Belretec.Island
{
    /// <summary>
    /// The self-referencing TRepository parameter passes the concrete repository type to the
    /// singleton base.
    /// </summary>
    public class IslandBaseRepository<TRepository, TObject> : IslandSingletonMonoBehaviour<TRepository>
        where TRepository : IslandBaseRepository<TRepository, TObject>
        where TObject : class
    {
        /// <summary>
        /// データディクショナリ
        /// </summary>
        protected Dictionary<long, TObject> objectDictionary = new Dictionary<long, TObject>();

        /// <summary>
        /// 指定したidのオブジェクトを取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual Option<TObject> Get(long id)
        {
            TObject Object = null;
            // An id that is not stored yields None.
            if (this.objectDictionary.TryGetValue(id, out Object))
            {
                return new Some<TObject>(Object);
            }
            return new None<TObject>();
        }

        public virtual void Set(long id, TObject obj)
        {
            // A second Set with an existing id logs an error and keeps the old object.
            if (this.objectDictionary.ContainsKey(id))
            {
                Debug.LogError(typeof(TObject).Name + " already exists: " + id);
                return;
            }

            this.objectDictionary.Add(id, obj);
        }

        public bool Exists(long id)
        {
            return this.objectDictionary.ContainsKey(id);
        }

        public IEnumerable<TObject> EnumerateObjects()
        {
            return this.objectDictionary.Values;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers change the
        /// repository.
        /// </summary>
        public Dictionary<long, TObject> GetAll()
        {
            return this.objectDictionary;
        }

        public List<long> GetAllIds()
        {
            return this.objectDictionary.Keys.ToList();
        }

        public virtual void Remove(long id)
        {
            if (this.objectDictionary.ContainsKey(id))
            {
                this.objectDictionary.Remove(id);
            }
        }

        public virtual void Clear()
        {
            // Iterates a snapshot of the keys, so the virtual Remove, including subclass versions
            // that destroy components, can delete entries during the loop.
            this.GetAllIds().ForEach(this.Remove);
        }
    }
}
