using System;

namespace Elrezo.Json
{

    /// <summary>
    /// Jsonをシリアライズ・デシリアライズする強制型付きテンプレート。
    /// 変換時、値はLitJsonによってbool, int, long, double, string, IList, IDictionaryの型に分解されている。
    /// </summary>
    public interface JsonizeTemplate
    {

        /// <summary>
        /// objのjsonizeされた値を取得する。
        /// </summary>
        object ToJsonValue(object obj);

        /// <summary>
        /// jsonizeされた値vを元の値に変換して返す。
        /// </summary>
        object FromJsonValue(Type t, object v);

    }
}
