namespace Elrezo.Http
{
    /// <summary>
    /// 現在のリクエストの状態。
    /// 非同期処理の結果に基づいて変更される。
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// States run in order Waiting, Reading, Done; Done marks a finished request.
        /// </summary>
        Waiting, // 待機状態
        Reading, // 読込状態
        Done, // 送信完了状態
    }
}
