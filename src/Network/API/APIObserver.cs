/*
 * Attaches API error handling to a Unity GameObject. Create<T> builds a new GameObject named after
 * the observer type and adds the observer to it as a component. Init then gives it the
 * DialogTaskSystem whose dialog state IsDialogOpened reports. The generic subclass builds one
 * Handler per observer and forwards every IAPIErrorHandler call to that handler. Each forwarder is
 * virtual, so a subclass can replace single error cases while the rest keep the handler's
 * behaviour.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Http;
using Elrezo.Json;

namespace Belretec.Network.API
{
    public class APIObserver : MonoBehaviour
    {
        protected DialogTaskSystem dialogTaskSystem;

        /// <summary>
        /// Reads the field that Init sets, so Init must run on an observer before this property is
        /// read.
        /// </summary>
        public bool IsDialogOpened { get { return dialogTaskSystem.IsDialogOpened; } }

        public static T Create<T>() where T : APIObserver
        {
            var gameObject = new GameObject();
            gameObject.name = typeof(T).Name;
            // AddComponent constructs the component, so for the generic observer the Handler field
            // initializer runs here. The new GameObject is not stored anywhere in this method, so
            // the returned observer is the caller's way to reach it.
            var observer = gameObject.AddComponent<T>();                        
            return observer;
        }

        public void Init(DialogTaskSystem dialogTaskSystem)
        {
            this.dialogTaskSystem = dialogTaskSystem;
        }
    }

    public class APIObserver<Handler> : APIObserver, IAPIErrorHandler where Handler : SimpleAPIErrorHandler, new()
    {
        /// <summary>
        /// Created with the observer, one per instance. Every forwarder below delegates to it, and
        /// nothing in this class reassigns it.
        /// </summary>
        private IAPIErrorHandler apiErrorHandler = new Handler();

        /// <summary>
        /// Returns an empty Option, giving subclass overrides of the Option-returning handlers a
        /// ready value to return in place of a future.
        /// </summary>
        protected Option<Future<Response>> DontRetry()
        {
            return Option<Future<Response>>.None();
        }

        public virtual void OnAPIError(ErrorCode errorCode, System.Action callback = null)
        {
            apiErrorHandler.OnAPIError(errorCode, callback);
        }

        public virtual Option<Future<Response>> OnAPIProcessError(Response res)
        {
            return apiErrorHandler.OnAPIProcessError(res);
        }

        /// <summary>
        /// Receives everything needed to resend the request (client, jsonizer, method, path, body
        /// object and callback) and passes it on unchanged, as OnNetworkingFailure does further
        /// down.
        /// </summary>
        public virtual Option<Future<Response>> OnTimeOutError(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, System.Action<Future> callback)
        {
            return apiErrorHandler.OnTimeOutError(client, jsonizer, method, path, bodyObject, callback);
        }

        public virtual Option<Future<Response>> OnNewerClientAvailable(Response res)
        {
            return apiErrorHandler.OnNewerClientAvailable(res);
        }

        public virtual Option<Future<Response>> OnNewerResourceAvailable(Response res)
        {
            return apiErrorHandler.OnNewerResourceAvailable(res);
        }

        public virtual bool IsSkipResourceCheck()
        {
            return apiErrorHandler.IsSkipResourceCheck();
        }

        public virtual Option<Future<Response>> OnMaintenanceMode(Response res, string url, string message)
        {
            return apiErrorHandler.OnMaintenanceMode(res, url, message);
        }

        public virtual Option<Future<Response>> OnNetworkError(Response res)
        {
            return apiErrorHandler.OnNetworkError(res);
        }

        public virtual Option<Future<Response>> OnServerError(Response res)
        {
            return apiErrorHandler.OnServerError(res);
        }

        public virtual Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message)
        {
            return apiErrorHandler.OnBadRequest(res, resultCode, message);
        }

        public virtual Option<Future<Response>> OnBanned(Response res)
        {
            return apiErrorHandler.OnBanned(res);
        }

        public virtual Option<Future<Response>> OnNetworkingFailure(HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, System.Action<Future> callback)
        {
            return apiErrorHandler.OnNetworkingFailure(client, jsonizer, method, path, bodyObject, callback);
        }

        public virtual void OnAssetDownloadError()
        {
            apiErrorHandler.OnAssetDownloadError();
        }
    }
}
