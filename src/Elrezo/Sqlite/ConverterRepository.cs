/*
 * Caches one table converter per type and makes it with the generator the first time it is asked
 * for. Converters are stored untyped and cast back when returned. The cast holds because Register
 * and GetConverter both key by typeof(T).
 */
using System;
using System.Collections.Generic;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// 型ごとの変換オブジェクトを保持する。登録のない型はジェネレータが作り、以後それを使う。
    /// </summary>
    public class ConverterRepository
    {
        readonly Dictionary<Type, object> converters = new Dictionary<Type, object>();
        readonly ConverterGenerator generator;

        public ConverterRepository(ConverterGenerator generator)
        {
            this.generator = generator;
            // The generator is handed this repository before any converter is requested from it.
            generator.SetConverterRepository(this);
        }

        public void Register<T>(TableConverter<T> converter)
        {
            lock (converters)
            {
                converters[typeof(T)] = converter;
            }
        }

        public TableConverter<T> GetConverter<T>()
        {
            lock (converters)
            {
                object converter;
                if (!converters.TryGetValue(typeof(T), out converter))
                {
                    // A registered converter is used instead of generating one. Generation runs
                    // while the lock is held, and a later Register replaces the cached converter.
                    converter = generator.GenerateConverter<T>();
                    converters[typeof(T)] = converter;
                }
                return (TableConverter<T>)converter;
            }
        }
    }
}
