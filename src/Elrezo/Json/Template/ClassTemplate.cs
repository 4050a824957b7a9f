/*
 * Maps a class or struct to a JSON object whose keys are its public instance fields. The
 * constructor reads the field list and key names once. ToJsonValue and FromJsonValue then pass
 * each field value through the shared TemplateRepository, so nested objects, collections and
 * scalars are converted by whatever template the repository picks. ClassTemplateGenerator builds a
 * ClassTemplate for a type when asked. Its repository must be set before Generate is called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Elrezo.Json.Template
{

    /// <summary>
    /// クラスの公開フィールドを JSON オブジェクトのキーとして読み書きするテンプレート。
    /// IgnoreAttribute.IgnoreInJSON leaves a field out and FieldInfoAttirbute.NameForJSON renames
    /// it; keys missing from the JSON leave the field as the constructor set it.
    /// </summary>
    public class ClassTemplate : JsonizeTemplate
    {
        readonly Type type;
        readonly TemplateRepository repository;
        /// <summary>
        /// Pairs of JSON key and field, in the order reflection returned the fields. The key may
        /// differ from the field name.
        /// </summary>
        readonly List<KeyValuePair<string, FieldInfo>> fields = new List<KeyValuePair<string, FieldInfo>>();

        public ClassTemplate(Type type, TemplateRepository repository)
        {
            this.type = type;
            this.repository = repository;
            // Only public instance fields are read; properties and non-public fields never appear
            // in the JSON.
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var ignore = (IgnoreAttribute)Attribute.GetCustomAttribute(field, typeof(IgnoreAttribute));
                if (ignore != null && ignore.IgnoreInJSON)
                {
                    continue;
                }
                var info = (FieldInfoAttirbute)Attribute.GetCustomAttribute(field, typeof(FieldInfoAttirbute));
                // An empty NameForJSON counts as no rename, so the field's own name is used.
                var name = info != null && !string.IsNullOrEmpty(info.NameForJSON) ? info.NameForJSON : field.Name;
                fields.Add(new KeyValuePair<string, FieldInfo>(name, field));
            }
        }

        public Dictionary<string, object> ToJsonDictionary(object obj)
        {
            var d = new Dictionary<string, object>();
            foreach (var field in fields)
            {
                // The repository picks the template by the runtime type of the value, not the
                // field's declared type, and a null field value is written as null. Two fields
                // with the same key leave the later one's value.
                d[field.Key] = repository.ToJsonValue(field.Value.GetValue(obj));
            }
            return d;
        }

        public object ToJsonValue(object obj)
        {
            return ToJsonDictionary(obj);
        }

        public object FromJsonValue(Type t, object v)
        {
            // The t argument is not used; the instance is always built from the type given to the
            // constructor.
            var source = v as IDictionary<string, object>;
            if (source == null)
            {
                throw new FormatException("A JSON object is needed for " + type);
            }
            var obj = NewInstance(type);
            foreach (var field in fields)
            {
                object fieldValue;
                if (source.TryGetValue(field.Key, out fieldValue))
                {
                    // The field's declared type chooses how the value is read, so a field of type
                    // object receives the raw JSON value. For a struct, obj is a boxed copy, and
                    // SetValue changes that box, which is what gets returned.
                    field.Value.SetValue(obj, repository.FromJsonValue(field.Value.FieldType, fieldValue));
                }
            }
            return obj;
        }

        static object NewInstance(Type t)
        {
            if (t.IsAbstract || t.IsInterface)
            {
                throw new ArgumentException("Cannot make an instance of " + t + " from JSON");
            }
            // A struct, or a class with a parameterless constructor of any visibility, is built
            // through the constructor, so field initializers run and fields absent from the JSON
            // keep those values.
            if (t.IsValueType || t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            // Without such a constructor the object is made with every field zero or null and no
            // constructor run, and fields missing from the JSON stay that way.
            return FormatterServices.GetUninitializedObject(t);
        }
    }

    /// <summary>
    /// Makes a ClassTemplate for any class or struct that no other template takes.
    /// </summary>
    public class ClassTemplateGenerator : TemplateGenerator
    {
        TemplateRepository repository;

        public bool IsTarget(Type t)
        {
            // Strings and primitives are left to other templates. Every other type is accepted,
            // including interfaces and abstract classes, which then throw in NewInstance when
            // read.
            return !t.IsPrimitive && !t.IsPointer && t != typeof(string);
        }

        public void SetRepository(TemplateRepository repository)
        {
            this.repository = repository;
        }

        public JsonizeTemplate Generate(Type t)
        {
            return new ClassTemplate(t, repository);
        }
    }
}
