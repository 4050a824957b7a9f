namespace Elrezo.Http
{
    /// <summary>
    /// httpメソッド公開用のenum。
    /// HttpClient#Sendから利用することで、
    /// http通信が行える。
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Only these four methods can be passed to Send; other HTTP methods have no value here.
        /// </summary>
        GET,
        POST,
        PUT,
        DELETE,
    }
}
