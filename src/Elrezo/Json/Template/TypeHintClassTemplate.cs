/*
 * Base for templates that serve a fixed set of classes and record each object's concrete type in
 * the JSON. A subclass supplies the classes, the key name and the mapping between types and hint
 * strings. Writing adds the hint to the object produced by a per-type ClassTemplate. Reading uses
 * the hint to choose which type to build. Registered in a TemplateRepository, it is found by the
 * exact types listed in Classes.
 */
using System;
using System.Collections.Generic;

namespace Elrezo.Json.Template
{

    /// <summary>
    /// 型ヒント付きのクラステンプレート。書き出すオブジェクトには HintField に型のヒントを加え、
    /// 読み込み時はヒントの型（要求された型の派生である場合）でインスタンスを作る。
    /// </summary>
    public abstract class TypeHintClassTemplate : WithTargetClass
    {
        readonly TemplateRepository repository;
        /// <summary>
        /// ClassTemplates are made on first use per concrete type and then reused. The lock guards
        /// this cache when several threads convert at once.
        /// </summary>
        readonly Dictionary<Type, ClassTemplate> classTemplates = new Dictionary<Type, ClassTemplate>();

        protected TemplateRepository Repository
        {
            get { return repository; }
        }

        public TypeHintClassTemplate(TemplateRepository repository)
        {
            this.repository = repository;
        }

        public abstract Type[] Classes { get; }

        public abstract string HintField { get; }

        public abstract string TypeToHint(Type t);

        public abstract Type HintToType(string hint);

        ClassTemplate ClassTemplateOf(Type t)
        {
            lock (classTemplates)
            {
                ClassTemplate template;
                if (!classTemplates.TryGetValue(t, out template))
                {
                    template = new ClassTemplate(t, repository);
                    classTemplates[t] = template;
                }
                return template;
            }
        }

        public object ToJsonValue(object obj)
        {
            var d = ClassTemplateOf(obj.GetType()).ToJsonDictionary(obj);
            var hint = TypeToHint(obj.GetType());
            if (hint != null)
            {
                // The hint is added after the fields, so a field whose key equals HintField is
                // overwritten. A null hint writes the object without one.
                d[HintField] = hint;
            }
            return d;
        }

        public object FromJsonValue(Type t, object v)
        {
            var source = v as IDictionary<string, object>;
            var target = t;
            object hint;
            // A missing hint, a non-string hint, an unknown hint, or a hinted type not assignable
            // to t all leave target as t. For example, when asked for Base with a hint that maps
            // to Derived, a Derived is built only if Derived is assignable to Base.
            if (source != null && source.TryGetValue(HintField, out hint) && hint is string)
            {
                var hinted = HintToType((string)hint);
                if (hinted != null && t.IsAssignableFrom(hinted))
                {
                    target = hinted;
                }
            }
            // The hint key matches no field, so ClassTemplate ignores it when reading.
            return ClassTemplateOf(target).FromJsonValue(target, v);
        }
    }
}
