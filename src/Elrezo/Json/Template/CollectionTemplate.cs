/*
 * Converts arrays, lists and dictionaries by walking their entries and passing each element back
 * to the TemplateRepository, so every element type is handled by its own template. Writing looks
 * at the runtime object and checks for a dictionary first. Reading looks at the requested type,
 * finding its IDictionary<,> or IEnumerable<> interface to learn the key and element types. The
 * repository hands itself over through SetReopsitory at registration, and both conversions need
 * that done first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Elrezo.Json.Template
{

    /// <summary>
    /// 配列・リスト・辞書のテンプレート。要素はリポジトリのテンプレートで変換する。
    /// Lists become JSON arrays; dictionaries become JSON objects keyed by their keys as text.
    /// </summary>
    public class CollectionTemplate : DynamicJsonizeTemplate
    {
        TemplateRepository repository;

        public bool IsTarget(Type t)
        {
            // && binds tighter than ||, so this is: any non-string IEnumerable, or a type with a
            // generic dictionary or element interface. Because ElementType finds
            // IEnumerable<char>, string passes the test too. In the repository a template
            // registered later is asked first, which is how strings reach ValueTemplate under
            // Default.
            return t != typeof(string) && typeof(IEnumerable).IsAssignableFrom(t) || DictionaryTypes(t) != null || ElementType(t) != null;
        }

        public void SetReopsitory(TemplateRepository repository)
        {
            this.repository = repository;
        }

        public object ToJsonValue(object obj)
        {
            var dict = obj as IDictionary;
            if (dict != null)
            {
                var d = new Dictionary<string, object>();
                foreach (DictionaryEntry e in dict)
                {
                    // JSON keys are text. An enum key is written as its number, so a member with
                    // value 2 gives "2", and other keys use invariant-culture text, so 1.5 gives
                    // "1.5" on every locale. Keys that produce the same text overwrite one
                    // another.
                    d[Convert.ToString(e.Key is Enum ? Convert.ToInt64(e.Key) : e.Key, CultureInfo.InvariantCulture)] = repository.ToJsonValue(e.Value);
                }
                return d;
            }
            var list = new List<object>();
            // Anything enumerable that is not an IDictionary, such as an array, list or set,
            // becomes a JSON array in enumeration order.
            foreach (var e in (IEnumerable)obj)
            {
                list.Add(repository.ToJsonValue(e));
            }
            return list;
        }

        public object FromJsonValue(Type t, object v)
        {
            var kv = DictionaryTypes(t);
            if (kv != null)
            {
                var source = v as IDictionary<string, object>;
                if (source == null)
                {
                    throw new FormatException("A JSON object is needed for " + t);
                }
                // An interface type such as IDictionary<string,int> is filled as a Dictionary<,>
                // with the same arguments. A concrete type is created by its parameterless
                // constructor and must implement the non-generic IDictionary for the cast.
                var dictType = t.IsInterface ? typeof(Dictionary<,>).MakeGenericType(kv) : t;
                var dict = (IDictionary)Activator.CreateInstance(dictType);
                foreach (var e in source)
                {
                    // Each key arrives as text and is read through the key type's template, so "2"
                    // becomes 2 for an int key via Convert.ChangeType.
                    dict[repository.FromJsonValue(kv[0], e.Key)] = repository.FromJsonValue(kv[1], e.Value);
                }
                return dict;
            }
            var items = v as IList;
            if (items == null)
            {
                throw new FormatException("A JSON array is needed for " + t);
            }
            // A non-generic list type has no element type, so its items are read as object and
            // kept as raw JSON values.
            var elementType = ElementType(t) ?? typeof(object);
            if (t.IsArray)
            {
                var array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(repository.FromJsonValue(elementType, items[i]), i);
                }
                return array;
            }
            // Interfaces and abstract types such as IList<int> or IEnumerable<int> get a List<> of
            // the element type. A concrete type needs a parameterless constructor and must
            // implement the non-generic IList.
            var listType = t.IsInterface || t.IsAbstract ? typeof(List<>).MakeGenericType(elementType) : t;
            var list = (IList)Activator.CreateInstance(listType);
            foreach (var item in items)
            {
                list.Add(repository.FromJsonValue(elementType, item));
            }
            return list;
        }

        /// <summary>
        /// Returns the key and value types of the first IDictionary&lt;,&gt; found, or null when
        /// there is none.
        /// </summary>
        static Type[] DictionaryTypes(Type t)
        {
            foreach (var i in Interfaces(t))
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    return i.GetGenericArguments();
                }
            }
            return null;
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            foreach (var i in Interfaces(t))
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return i.GetGenericArguments()[0];
                }
            }
            return null;
        }

        /// <summary>
        /// GetInterfaces on an interface does not include the interface itself, so it is yielded
        /// first. This lets a requested IDictionary&lt;K,V&gt; or IEnumerable&lt;T&gt; be
        /// recognised directly.
        /// </summary>
        static IEnumerable<Type> Interfaces(Type t)
        {
            if (t.IsInterface)
            {
                yield return t;
            }
            foreach (var i in t.GetInterfaces())
            {
                yield return i;
            }
        }
    }
}
