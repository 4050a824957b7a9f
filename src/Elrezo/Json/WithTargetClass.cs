using System;

namespace Elrezo.Json
{

    /// <summary>
    /// ターゲットとなるクラスを明確に指定して変換する、テンプレート。
    /// </summary>
    public interface WithTargetClass : JsonizeTemplate
    {
        /// <summary>
        /// 変換したいクラス。
        /// </summary>
        Type[] Classes { get; }

    }
}
