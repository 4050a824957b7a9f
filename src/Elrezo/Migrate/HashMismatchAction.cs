namespace Elrezo.Migrate
{

    /// <summary>
    /// マイグレートハッシュが一致しない場合のアクション。
    /// </summary>
    public enum HashMismatchAction
    {
        /// <summary>
        /// 例外を投げる。
        /// </summary>
        ThrowException,

        /// <summary>
        /// 失敗したことを無視する。
        /// </summary>
        Ignore,

        /// <summary>
        /// テーブルを作り直す。
        /// </summary>
        RecreateTable,
    }
}
