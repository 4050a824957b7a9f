/*
 * Converts objects to JSON text and back in two stages. Jsonize turns text into plain values and
 * back, and the TemplateRepository maps those plain values to and from typed objects. ToJson and
 * FromJson only chain the two stages. All type-specific work goes to the repository's templates.
 */
using System;
using Elrezo.Json.Template;

namespace Elrezo.Json
{

    /// <summary>
    /// オブジェクトとJSONの相互変換。型ごとの変換はリポジトリのテンプレートが行う。
    /// </summary>
    public class Jsonizer
    {
        readonly TemplateRepository repo;

        public Jsonizer(TemplateRepository repo)
        {
            this.repo = repo;
        }

        /// <summary>
        /// A new jsonizer that converts primitives, enums, dates, collections and any class by its
        /// public fields; templates registered on it stay its own.
        /// </summary>
        public static Jsonizer Default
        {
            get
            {
                // Each get builds a new repository, so templates registered on one Default
                // jsonizer never reach another. Dynamic templates are inserted at the front, so
                // ValueTemplate, registered last, is asked before CollectionTemplate. The class
                // generator is tried only when neither takes the type.
                var repo = new TemplateRepository();
                repo.RegisterGenerator(new ClassTemplateGenerator());
                repo.Register(new CollectionTemplate());
                repo.Register(new ValueTemplate());
                return new Jsonizer(repo);
            }
        }

        public TemplateRepository Repo
        {
            get { return repo; }
        }

        public void RegisterTemplate(JsonizeTemplate template)
        {
            repo.Register(template);
        }

        public string ToJson(object obj)
        {
            return Jsonize.Serialize(ToJsonObject(obj));
        }

        public object ToJsonObject(object obj)
        {
            return repo.ToJsonValue(obj);
        }

        public T FromJson<T>(string json)
        {
            // The cast throws InvalidCastException if the result is not a T. A JSON null read as a
            // class type gives null, and read as a non-nullable struct gives its default.
            return (T)FromJson(typeof(T), json);
        }

        public object FromJson(Type t, string json)
        {
            return FromJsonObject(t, Jsonize.Deserialize(json));
        }

        public object FromJsonObject(Type t, object jsonObject)
        {
            return repo.FromJsonValue(t, jsonObject);
        }
    }
}
