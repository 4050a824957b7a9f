using System;
using Elrezo;
using Elrezo.Http;
using Elrezo.Json;
using Elrezo.Concurrent;

namespace Belretec.Network.API
{
    /// <summary>
    /// What the client does when a request fails. Each On* returning a future means the request is
    /// resent and that future's response is used; None lets the error pass on to the caller.
    /// </summary>
    public interface IAPIErrorHandler
    {
        void OnAPIError(ErrorCode errorCode, Action callback = null);
        Option<Future<Response>> OnAPIProcessError(Response res);
        Option<Future<Response>> OnTimeOutError(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback);
        Option<Future<Response>> OnNewerClientAvailable(Response res);
        Option<Future<Response>> OnNewerResourceAvailable(Response res);
        bool IsSkipResourceCheck();
        Option<Future<Response>> OnMaintenanceMode(Response res, string url, string message);
        Option<Future<Response>> OnNetworkError(Response res);
        Option<Future<Response>> OnServerError(Response res);
        Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message);
        Option<Future<Response>> OnBanned(Response res);
        Option<Future<Response>> OnNetworkingFailure(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback);
        void OnAssetDownloadError();
    }
}
