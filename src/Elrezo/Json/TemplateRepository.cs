/*
 * Chooses the template for each type and is the entry point that every template calls back into
 * for nested values. Lookup goes through three stages under one lock. First come the exact types
 * registered by WithTargetClass templates. Then each dynamic template is asked in turn through
 * IsTarget. Last, the generators are tried, and a generated template is cached as if it had been
 * registered. Null handling happens here, so templates receive null only when reading into JValue.
 */
using System;
using System.Collections.Generic;

namespace Elrezo.Json
{

    /// <summary>
    /// 型ごとの変換テンプレートを保持する。
    /// A type is looked up among the classes of WithTargetClass templates first, then among the
    /// dynamic templates (the last registered first), then the generators make one and it is kept.
    /// </summary>
    public class TemplateRepository
    {
        readonly object sync = new object();
        /// <summary>
        /// Exact-type map, filled by Register and by generated templates.
        /// </summary>
        readonly Dictionary<Type, JsonizeTemplate> templates = new Dictionary<Type, JsonizeTemplate>();
        readonly List<DynamicJsonizeTemplate> dynamicTemplates = new List<DynamicJsonizeTemplate>();
        readonly List<TemplateGenerator> generators = new List<TemplateGenerator>();

        public void Register(JsonizeTemplate template)
        {
            bool known = false;
            lock (sync)
            {
                var withTarget = template as WithTargetClass;
                if (withTarget != null)
                {
                    foreach (var t in withTarget.Classes)
                    {
                        // A later template for the same class replaces the earlier one.
                        templates[t] = template;
                    }
                    known = true;
                }
                var dynamicTemplate = template as DynamicJsonizeTemplate;
                if (dynamicTemplate != null)
                {
                    // Inserting at the front makes the newest dynamic template the first one
                    // asked.
                    dynamicTemplates.Insert(0, dynamicTemplate);
                    known = true;
                }
            }
            // A template of neither kind is stored nowhere, and the exception is thrown after the
            // lock is released.
            if (!known)
            {
                throw new ArgumentException("A template must name its classes or be dynamic: " + template.GetType());
            }
            var dynamic = template as DynamicJsonizeTemplate;
            if (dynamic != null)
            {
                // A template that is both kinds is stored in both places. Only dynamic templates
                // receive the repository here.
                dynamic.SetReopsitory(this);
            }
        }

        public void RegisterGenerator(TemplateGenerator generator)
        {
            lock (sync)
            {
                // Generators are asked newest first, like dynamic templates.
                generators.Insert(0, generator);
            }
            generator.SetRepository(this);
        }

        public JsonizeTemplate GetTemplate(Type t)
        {
            lock (sync)
            {
                JsonizeTemplate template;
                // Results from dynamic templates are not cached, so IsTarget runs on every lookup
                // for such a type.
                if (templates.TryGetValue(t, out template))
                {
                    return template;
                }
                foreach (var dynamicTemplate in dynamicTemplates)
                {
                    if (dynamicTemplate.IsTarget(t))
                    {
                        return dynamicTemplate;
                    }
                }
                foreach (var generator in generators)
                {
                    if (generator.IsTarget(t))
                    {
                        template = generator.Generate(t);
                        // The generator runs while the lock is held, and its template is cached,
                        // so each type is generated once.
                        templates[t] = template;
                        return template;
                    }
                }
            }
            // Reached when no stage takes the type, for example a class type when no generator is
            // registered.
            throw new ArgumentException("No JSON template for " + t);
        }

        /// <summary>
        /// The JSON value of obj, by the template of its own type.
        /// </summary>
        public object ToJsonValue(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return GetTemplate(obj.GetType()).ToJsonValue(obj);
        }

        /// <summary>
        /// The value of type t read from the JSON value v; null gives t's default.
        /// </summary>
        public object FromJsonValue(Type t, object v)
        {
            if (v == null && t != typeof(JValue))
            {
                // Null read as a non-nullable struct gives its default, so int gives 0 and
                // DateTime gives DateTime.MinValue. For classes and Nullable types the result
                // stays null.
                return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            }
            return GetTemplate(t).FromJsonValue(t, v);
        }
    }
}
