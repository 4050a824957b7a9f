/*
 * Adds to the JSON conversion template a per-type target check and a setter for the template
 * repository.
 */
using System;

namespace Elrezo.Json
{

    public interface DynamicJsonizeTemplate : JsonizeTemplate
    {

        /// <summary>
        /// このテンプレートがそのクラスのものか。
        /// </summary>
        bool IsTarget(Type t);

        /// <summary>
        /// テンプレートリポジトリをセットします。
        /// </summary>
        void SetReopsitory(TemplateRepository repository);
    }
}
