namespace Elrezo.Sqlite
{
    /// <summary>
    /// 動的に変換オブジェクトを生成する、ジェネレータ。
    /// </summary>
    public interface ConverterGenerator
    {

        /// <summary>
        /// 変換レポジトリを設定します。
        /// </summary>
        void SetConverterRepository(ConverterRepository repo);

        /// <summary>
        /// 変換オブジェクト（パーサ・ビルダ）を生成します。
        /// </summary>
        /// <typeparam name="T">生成するタイプ</typeparam>
        TableConverter<T> GenerateConverter<T>();
    }
}
