using System;

namespace Elrezo.Json
{

    /// <summary>
    /// 動的に変換テンプレートを生成するテンプレート
    /// </summary>

    public interface TemplateGenerator
    {

        /// <summary>
        /// ターゲットかどうか。
        /// </summary>
        bool IsTarget(Type t);

        /// <summary>
        /// テンプレートリポジトリセット。
        /// </summary>
        void SetRepository(TemplateRepository repository);

        /// <summary>
        /// JsonizeTemplateを生成します
        /// </summary>
        JsonizeTemplate Generate(Type t);
    }
}
