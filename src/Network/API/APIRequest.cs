/*
 * Wraps server API calls in futures that add a timeout, a resource check after the response,
 * automatic recovery and communication notifications. BelretecClient's Get and Post methods each
 * return an APIRequest, whose fluent options fill a FutureParam. Call passes that param to a
 * function built by BelretecObjectHttpClient.FutureCall, which runs the request through a timeout,
 * a main-thread resource-version check and an AutoRetryFuture that hands errors to RecoverFuture.
 * Send records the last request and its response hashes in fields shared by all requests;
 * FutureCall and ResourceCheckFuture read them right after the send. POSTs may first verify the
 * cached resource versions through PrePost and VersionCheck.
 */
using System;
using System.Collections.Generic;
using Elrezo.Http;
using Elrezo.Concurrent;
using Elrezo.Extensions;

namespace Belretec.Network.API
{
    /// <summary>
    /// A deferred API call: nothing is sent until Call, and the options set before it are kept in
    /// one FutureParam.
    /// </summary>
    public class APIRequest<T>
    {
        Func<FutureParam, Future<T>> futureCall;
        /// <summary>
        /// One param per request object, so calling Call again reuses it and earlier options carry
        /// over.
        /// </summary>
        FutureParam param = new FutureParam();

        public APIRequest(Func<FutureParam, Future<T>> futureCall)
        {
            this.futureCall = futureCall;
        }

        public Future<T> Call(bool isSilent = false)
        {
            // Set on every call, so a later Call(false) clears a silent flag left by an earlier
            // call.
            param.isSilent = isSilent;
            return futureCall.SafeCall(param);
        }

        public Future<T> CallSilently()
        {
            return Call(true);
        }

        /// <summary>
        /// Overrides the default check type, which otherwise depends on the HTTP method or, for
        /// POSTs in PrePost, is LateCheck.
        /// </summary>
        public APIRequest<T> ResourceCheck(ResourceCheckType resourceCheck)
        {
            param.resourceCheck = Elrezo.Option<ResourceCheckType>.Some(resourceCheck);
            return this;
        }

        public APIRequest<T> NoErrorHandling()
        {
            // With this set, the predicate given to AutoRetryFuture returns true only for
            // ResourceVersionError.
            param.noErrorHandling = true;
            return this;
        }

        public APIRequest<T> TimeOut(float timeOut)
        {
            param.timeOut = timeOut;
            return this;
        }

        public APIRequest<T> NoTimeOut()
        {
            // Passes a very large fixed value, since ApplyTimeOutFuture wraps every call in some
            // timeout.
            var f = 1.7014117e+38f;
            return TimeOut(f);
        }
    }

    /// <summary>
    /// Options of one APIRequest, read by the function the request wraps.
    /// </summary>
    public class FutureParam
    {
        public bool isSilent;
        /// <summary>
        /// None means the check type comes from DefaultCheckType in ResourceCheckFuture, or is
        /// LateCheck in PrePost.
        /// </summary>
        public Elrezo.Option<ResourceCheckType> resourceCheck = Elrezo.Option<ResourceCheckType>.None();
        public bool noErrorHandling = false;
        /// <summary>
        /// Null means ApplyTimeOutFuture uses its 30-second default.
        /// </summary>
        public float? timeOut = null;
    }

    public class BelretecClient
    {
        /// <summary>
        /// Response header names whose values are the bundle, resource and rawdata SQLite hashes
        /// read in Send.
        /// </summary>
        const string BUNDLE_SQLITE_HASH = "X-LATEST-BUNDLE-SQLITE-HASH";
        const string RESOURCE_SQLITE_HASH = "X-LATEST-RESOURCE-SQLITE-HASH";
        const string RAWDATA_SQLITE_HASH = "X-LATEST-RAWDATA-SQLITE-HASH";

        BelretecObjectHttpClient client;

        /// <summary>
        /// Each BelretecClient owns one BelretecObjectHttpClient, which calls back into it to raise
        /// OnStartCommunicate.
        /// </summary>
        public BelretecClient(Elrezo.Http.HttpClient httpClient, Elrezo.Json.Jsonizer jsonizer)
        {
            client = new BelretecObjectHttpClient(this, httpClient, jsonizer);
        }

        /// <summary>
        /// 通信を開始したら呼び出します
        /// </summary>
        public event Action<Elrezo.Concurrent.Future, BelretecClient> OnStartCommunicate;
        public static BelretecClient Create(LoginData loginData, Elrezo.Json.Jsonizer jsonizer)
        {
            // In dummy mode the client is built on a dummy HTTP client for the login's user id
            // instead of OAuth.
            if (NetworkMaster.Instance.IsDummyMode)
            {
                return new BelretecClient(new Belretec.Network.API.Dummies.DummyBelretecHttpClient(loginData.UserId), jsonizer);
            }
            else
            {
                return new BelretecClient(
                    new BelretecOAuthClient(
                        "https://api.service.example",
                        loginData.UserId,
                        loginData.ConsumerKey,
                        loginData.ConsumerSecret
                    ),
                    jsonizer
                );
            }
        }

        public static BelretecClient CreateWithoutAuth(Elrezo.Json.Jsonizer jsonizer)
        {
            // Same dummy/OAuth split as Create, but with no login credentials.
            if (NetworkMaster.Instance.IsDummyMode)
            {
                return new BelretecClient(new Belretec.Network.API.Dummies.DummyBelretecHttpClient(1), jsonizer);
            }
            else
            {
                //ここでの userId は 0 でいい
                return new BelretecClient(
                    new BelretecOAuthClient(
                        "https://api.service.example",
                        0,
                        string.Empty,
                        string.Empty
                    ),
                    jsonizer
                );
            }
        }

        public APIRequest<T> Get<T>(string path)
        {
            // Nothing is sent here; the lambda runs only when the returned APIRequest is called.
            // GETs skip PrePost, so they are checked only after the response.
            return client.FutureCall((param) => client.Get<T>(path));
        }

        public APIRequest<T> Get<T>(string path, params string[] getParams)
        {
            return client.FutureCall((param) => client.Get<T>(path, getParams));
        }

        public APIRequest<T> Post<T>(string path)
        {
            // POSTs pass through PrePost, which may verify the cached resource versions before
            // sending.
            return client.FutureCall(PrePost<T>(path, null, param => client.Post<T>(path)));
        }

        public APIRequest<T> Post<T>(string path, object bodyObject)
        {
            return client.FutureCall(PrePost<T>(path, bodyObject, param => client.Post<T>(path, bodyObject)));
        }

        public APIRequest<T> PostBinary<T>(string path, byte[] data)
        {
            // Binary posts skip PrePost and so skip the check before sending.
            return client.FutureCall((param) => client.PostBinary<T>(path, data));
        }

        void NotifyCommunicate(Elrezo.Concurrent.Future f)
        {
            // Raised only for non-silent requests and for their recovery resends.
            if (OnStartCommunicate != null)
            {
                OnStartCommunicate(f, this);
            }
        }

        /// <summary>
        /// Returns a function that sends the POST. For LateCheck, which is the default when unset,
        /// it first runs VersionCheck if an error handler exists and does not skip resource checks.
        /// ImmediatelyCheck, or a handler that skips checks, sends straight away.
        /// </summary>
        public Func<FutureParam, Elrezo.Concurrent.Future<T>> PrePost<T>(string path, object bodyObject, Func<FutureParam, Elrezo.Concurrent.Future<T>> success)
        {
            return param =>
            {
                if (param.resourceCheck.GetOrElse(ResourceCheckType.LateCheck) == ResourceCheckType.LateCheck)
                {
                    if (NetworkMaster.Instance.APIErrorHandler != null && !NetworkMaster.Instance.APIErrorHandler.IsSkipResourceCheck())
                    {
                        return VersionCheck(path, bodyObject, success).SafeCall(param);
                    }
                }

                return success.SafeCall(param);
            };
        }

        /// <summary>
        /// Checks the cached resource hashes before sending. If no cache exists, it fetches all
        /// versions first and then decides.
        /// </summary>
        public Func<FutureParam, Elrezo.Concurrent.Future<T>> VersionCheck<T>(string path, object bodyObject, Func<FutureParam, Elrezo.Concurrent.Future<T>> success)
        {
            return (param) =>
            {
                var errorHandler = NetworkMaster.Instance.APIErrorHandler;

                var rv = Belretec.Common.Resource.ResourceVersionCache.Instance.GetResourceVersionData();
                
                //  ローカルキャッシュに存在していた場合
                Func<Belretec.Common.Resource.ResourceVersionData, FutureParam, Future<T>> onSuccess = (cache, p) =>
                {
                    if (!Common.Resource.ResourceVersionUtility.HasAllResources(cache.bundleSqliteHash, cache.resourceSqliteHash, cache.rawDataSqliteHash))
                    {
                        if (errorHandler != null)
                        {
                            var res = client.EmptyResponse(Elrezo.Http.HttpMethod.POST, path, bodyObject);
                            // The POST is never sent in this case. The error goes to the
                            // AutoRetryFuture built in FutureCall, whose predicate always accepts
                            // ResourceVersionError.
                            return Elrezo.Concurrent.Factory.FutureFactory.Error<T>(new ResourceVersionError(res));
                        }
                    }
                    // Also reached when there is no error handler, so the request is sent even if
                    // resources are missing.
                    return success.SafeCall(p);
                };

                if (rv.IsDefined)
                {
                    return onSuccess.SafeCall(rv.Get(), param);
                }
                else
                {
                    // なんらかの原因で未取得だった場合は取得してからもう一度判断する
                    return UpdateResourceVersionWithFunc(onSuccess).SafeCall(param);
                }
            };
        }

        /// <summary>
        /// Fetches all resource versions, stores them in the cache, then continues on the main
        /// thread with the given function and the freshly cached data.
        /// </summary>
        private Func<FutureParam, Future<T>> UpdateResourceVersionWithFunc<T>(Func<Belretec.Common.Resource.ResourceVersionData, FutureParam, Future<T>> success)
        {
            return param =>
            {
                var resourceManager = NetworkMaster.Instance.ResourceManager;
                var future = resourceManager.VersionAll();
                var after = new Belretec.Common.MainThreadFuture<Belretec.Network.API.Models.Responses.VersionAllResponseInfo, T>(future, r =>
                {
                    Common.Resource.ResourceVersionCache.Instance.Set(r);
                    return success.SafeCall(Common.Resource.ResourceVersionCache.Instance.GetResourceVersionData().Get(), param);
                });
                return after;
            };
        }

        // サーバと通信を行うクラス
        class BelretecObjectHttpClient : Elrezo.Core.ObjectHttpClient
        {
            //HACK: ちょっと言語的にちりょうかけなくてきたない。やりたいのは、「Sendが呼ばれたら、本当のSendを行い、エラーハンドリング用に、終了後そいつをつかませたい」。FutureCallを挟んだらとれなくなった
            BelretecClient parent;
            /// <summary>
            /// Set on every Send. This object is shared by all requests, so FutureCall reads them
            /// for the retry and the resource check right after the call's own Send, and each call
            /// that sends at once keeps its own.
            /// </summary>
            Elrezo.Http.HttpMethod method;
            string path;
            object bodyObject;

            /// <summary>
            /// The bundle, resource and rawdata hashes of the answer to the request Send sent last,
            /// filled in when that answer arrives. FutureCall empties it first, so it stays null for
            /// a call that does not send at once.
            /// </summary>
            string[] sqliteHashes;

            public BelretecObjectHttpClient(BelretecClient parent, Elrezo.Http.HttpClient client, Elrezo.Json.Jsonizer jsonizer)
                : base(client, jsonizer)
            {
                this.parent = parent;
            }

            //クライアント送信ごとにメソッドが呼ばれる、これを
            public APIRequest<T> FutureCall<T>(Func<FutureParam, Future<T>> baseFutureCall)
            {
                // Each Call builds a fresh chain: a timeout around the send, then the main-thread
                // resource check, all inside an AutoRetryFuture with RecoverFuture as its
                // recovery.
                return new APIRequest<T>((param) =>
                {
                    sqliteHashes = null; // Send gives the request it sends its own hashes
                    // C# evaluates these arguments in order, so ApplyTimeOutFuture has already
                    // started the send before method, path and bodyObject are read for the retry
                    // info. For a call that sends at once, Send has set them by then.
                    var promise = new AutoRetryFuture<T>(
                        new Belretec.Common.MainThreadFuture<T, T>(
                            ApplyTimeOutFuture(baseFutureCall, param), // もしも処理が時間かかりすぎだったらタイムアウトするように
                            CreateResourceCheckFutureMap<T>(param) // レスポンス受け取り時に行うゲーム内容のチェック
                        ),
                        new RecoverFuture<T>(RecoverFuture<T>),
                        method, path, bodyObject, param.isSilent,
                        e =>
                        {
                            // Decides which errors AutoRetryFuture may recover. With
                            // NoErrorHandling, only ResourceVersionError qualifies.
                            return param.noErrorHandling == false || e is ResourceVersionError;
                        }
                    );
                    if (!param.isSilent)
                    {
                        parent.NotifyCommunicate(promise);
                    }
                    
                    // When the API is closed, pending requests are failed so that callers do not
                    // wait forever. The handler is removed once the request is done.
                    var master = NetworkMaster.Instance;
                    Action close = () =>{
                        if(promise != null && !promise.Done)
                        {
                            promise.SetError(null);
                        }
                    };
                    master.ApiCloseEvent += close;
                    promise.OnComplete((Result<T> r) => master.ApiCloseEvent -= close);

                    return promise;
                });
            }

            Future<T> ApplyTimeOutFuture<T>(Func<FutureParam, Future<T>> baseFutureCall, FutureParam param)
            {
                if (param.timeOut.HasValue)
                {
                    // The send starts inside SafeCall here, before the timeout wrapper exists.
                    return Belretec.Common.TimeOutFuture.Create(baseFutureCall.SafeCall(param), param.timeOut.Value);
                }
                else
                {
                    // 特に何も指定がなければデフォルトで一律30秒に設定
                    return Belretec.Common.TimeOutFuture.Create(baseFutureCall.SafeCall(param), 30.0f);
                }
            }

            Elrezo.MapFunc<T, Elrezo.Concurrent.Future<T>> CreateResourceCheckFutureMap<T>(FutureParam param)
            {
                return ResourceCheckFuture<T>(param);
            }

            /// <summary>
            /// Passes every result through as a success with no resource check.
            /// </summary>
            Elrezo.MapFunc<T, Elrezo.Concurrent.Future<T>> CreateNoCheckFutureMap<T>()
            {
                return result => Elrezo.Concurrent.Factory.FutureFactory.Success<T>(result);
            }

            Elrezo.MapFunc<T, Elrezo.Concurrent.Future<T>> ResourceCheckFuture<T>(FutureParam param)
            {
                // Made right after the call has sent, so these are its own request and hashes. A
                // call that has not sent yet (a POST that first fetches the resource versions, or
                // a binary post) has no hashes and is not checked here.
                var method = this.method;
                var path = this.path;
                var bodyObject = this.bodyObject;
                // This is the array created by this call's own Send, so its three slots are filled
                // in place when the response arrives, before this map runs.
                var sqliteHashes = this.sqliteHashes;
                return result =>
                {
                    // The check runs only for ImmediatelyCheck, the default for GET. POSTs default
                    // to LateCheck and are checked before sending in PrePost.
                    if (sqliteHashes != null && param.resourceCheck.GetOrElse(DefaultCheckType(method)) == ResourceCheckType.ImmediatelyCheck)
                    {
                        if (NetworkMaster.Instance.APIErrorHandler != null && !NetworkMaster.Instance.APIErrorHandler.IsSkipResourceCheck())
                        {
                            // The hashes come from this response's headers. Any missing local
                            // resource turns the successful response into a ResourceVersionError.
                            if (!Belretec.Common.Resource.ResourceVersionUtility.HasAllResources(sqliteHashes[0], sqliteHashes[1], sqliteHashes[2]))
                            {
                                var res = EmptyResponse(method, path, bodyObject);
                                return Elrezo.Concurrent.Factory.FutureFactory.Error<T>(new ResourceVersionError(res));
                            }
                        }
                        return Elrezo.Concurrent.Factory.FutureFactory.Success(result);
                    }
                    else
                    {
                        return Elrezo.Concurrent.Factory.FutureFactory.Success<T>(result);
                    }
                };
            }

            ResourceCheckType DefaultCheckType(Elrezo.Http.HttpMethod method)
            {
                // GET gives ImmediatelyCheck; every other method gives LateCheck.
                return method == Elrezo.Http.HttpMethod.GET ? ResourceCheckType.ImmediatelyCheck : ResourceCheckType.LateCheck;
            }

            /// <summary>
            /// Stores method, path and body, and a new holder for the hashes of its answer, for the
            /// check and recovery. Sends a UTF-8 JSON body, or none when bodyObject is null.
            /// </summary>
            public override Elrezo.Concurrent.Future<T> Send<T>(Elrezo.Http.HttpMethod method, string path, object bodyObject)
            {
                this.method = method;
                this.path = path;
                this.bodyObject = bodyObject;
                // A new array for each send, so a call's check keeps its own hashes even after
                // later sends replace the field.
                var sqliteHashes = this.sqliteHashes = new string[3];

                byte[] data = null;
                if (bodyObject != null)
                {
                    var json = jsonizer.ToJson(bodyObject);
                    data = System.Text.Encoding.UTF8.GetBytes(json);
                }

                var sendFuture = client.Send(method, path, null, data);

                // The hashes and the cache update happen on the main thread when the response
                // arrives, before ResponseMapFunc converts the body.
                var mainThreadFuture = new Belretec.Common.MainThreadFuture<Elrezo.Http.Response, T>(sendFuture, res =>
                {
                    sqliteHashes[0] = res.GetHeader(BUNDLE_SQLITE_HASH);
                    sqliteHashes[1] = res.GetHeader(RESOURCE_SQLITE_HASH);
                    sqliteHashes[2] = res.GetHeader(RAWDATA_SQLITE_HASH);
                    // Every response updates the shared resource version cache, which VersionCheck
                    // reads for later POSTs.
                    Belretec.Common.Resource.ResourceVersionCache.Instance.Set(sqliteHashes[0], sqliteHashes[1], sqliteHashes[2]);
                    return ResponseMapFunc<T>(res);
                });
                return mainThreadFuture;
            }

            Tuple<int, string> ExtractResponse(string body)
            {
                var obj = (Dictionary<string, object>)jsonizer.FromJson<Elrezo.Json.JValue>(body).jsonObject;

                if (obj != null)
                {
                    // resultCode arrives from JSON as a long and is narrowed to int. A body that
                    // parses to no object gives (500, empty).
                    return Tuple.Create((int)(long)obj["resultCode"], (string)obj["message"]);
                }
                else
                {
                    return Tuple.Create(500, string.Empty);
                }
            }

            /// <summary>
            /// Missing fields default to 0 and empty strings.
            /// </summary>
            MaintenanceResponse ExtractMaintenanceResponse(string body)
            {
                var obj = (Dictionary<string, object>)jsonizer.FromJson<Elrezo.Json.JValue>(body).jsonObject;

                if (obj != null)
                {
                    var res = new MaintenanceResponse();

                    res.resultCode = (long)obj.GetValueOrDefault("resultCode", 0L);
                    res.url = (string)obj.GetValueOrDefault("url", string.Empty);
                    res.message = (string)obj.GetValueOrDefault("message", string.Empty);
                    return res;
                }
                else
                {
                    return new MaintenanceResponse();
                }
            }

            /// <summary>
            /// Maps a failure to an error-handler action by exception type. A NetworkException is
            /// routed by resultCode and then by HTTP status, an InternalServerError by status;
            /// ResourceVersionError, NullReferenceException and TimeoutException each have their
            /// own handler. Other exceptions, or no handler, give None, meaning no recovery.
            /// </summary>
            public Elrezo.Option<Future<T>> RecoverFuture<T>(Exception e, int retryCount, AutoRetryFutureInfo info)
            {
                var errorHandler = NetworkMaster.Instance.APIErrorHandler;
                if (errorHandler == null)
                {
                    return Elrezo.Option<Future<T>>.None();
                }

                Elrezo.Option<Future<Elrezo.Http.Response>> action;
                if (e is Elrezo.Core.NetworkException)
                {
                    var body = ExtractResponse((e as Elrezo.Core.NetworkException).response.Text);
                    var resCode = body.Item1;
                    var message = body.Item2;
                    var status = (e as Elrezo.Core.NetworkException).response.status;
                    // resultCode 53 goes to OnBanned and 54 to OnNewerClientAvailable. Any other
                    // code is treated as a bad request when the status is 400, and as a general
                    // network error otherwise.
                    switch (resCode)
                    {
                        case 53: action = errorHandler.OnBanned((e as Elrezo.Core.NetworkException).response);
                            break;
                        case 54: action = errorHandler.OnNewerClientAvailable((e as Elrezo.Core.NetworkException).response);
                            break;
                        default:
                            {
                                if (status == 400)
                                {
                                    action = errorHandler.OnBadRequest((e as Elrezo.Core.NetworkException).response, resCode, message);
                                }
                                else
                                {
                                    action = errorHandler.OnNetworkError((e as Elrezo.Core.NetworkException).response);
                                }
                            }
                            break;
                    }
                }
                else if (e is Elrezo.Core.InternalServerError)
                {
                    var response = (e as Elrezo.Core.InternalServerError).response;
                    var status = response.status;

                    switch (status)
                    {
                        // Status 599 reads url and message from the body for the maintenance
                        // handler.
                        case 599:
                            var mainteance = ExtractMaintenanceResponse(response.Text);
                            var url = mainteance.url;
                            var message = mainteance.message;
                            action = errorHandler.OnMaintenanceMode(response, url, message);
                            break;
                        default:
                            action = errorHandler.OnServerError((e as Elrezo.Core.InternalServerError).response);
                            break;
                    }
                }
                else if (e is ResourceVersionError)
                {
                    action = errorHandler.OnNewerResourceAvailable((e as ResourceVersionError).response);
                }
                else if (e is NullReferenceException)
                {
                    // For null-reference and timeout failures, the handler gets the client and the
                    // request saved in the retry info so it can resend. Resends are announced like
                    // the original unless the request was silent.
                    action = errorHandler.OnNetworkingFailure(client, jsonizer, info.method, info.path, info.bodyObject, f =>
                    {
                        if (!info.isSilent)
                        {
                            parent.NotifyCommunicate(f);
                        }
                    });
                }
                else if (e is TimeoutException)
                {
                    // The timeout retry uses the request stored in the retry info.
                    action = errorHandler.OnTimeOutError(client, jsonizer, info.method, info.path, info.bodyObject, f =>
                    {
                        if (!info.isSilent)
                        {
                            parent.NotifyCommunicate(f);
                        }
                    });
                }
                else
                {
                    return Elrezo.Option<Future<T>>.None();
                }

                UnityEngine.Debug.Log(action);
                // The recovered response goes through ResponseMapFunc, the same conversion Send
                // applies, so the caller still receives a T.
                return action.Map(f => f.Map(res =>
                {
                    return ResponseMapFunc<T>(f.Result);
                }));
            }

            /// <summary>
            /// Unwraps the standard envelope. A missing resultCode yields null, and a non-success
            /// code throws APIException with the server message. Otherwise the "entry" value is
            /// returned, or null if it is absent.
            /// </summary>
            public override object ExtractDataElement(object responseBodyJsonObject)
            {
                var obj = responseBodyJsonObject as Dictionary<string, object>;
                if (obj == null || !obj.ContainsKey("resultCode"))
                {
                    UnityEngine.Debug.LogWarning("Wrong json structure.Response must contains 'resultCode' field");
                    return null;
                }
                // The JSON number is a long and is narrowed to int before the cast to ErrorCode.
                var code = (ErrorCode)(int)(long)obj["resultCode"];
                if (code != ErrorCode.Success)
                {
                    var message = string.Empty;
                    if (obj.ContainsKey("message"))
                    {
                        message = (string)obj["message"];
                    }
                    UnityEngine.Debug.Log(code + ":" + message);
                    throw new APIException(code, message);
                }
                if (obj.ContainsKey("entry"))
                {
                    return obj["entry"];
                }
                UnityEngine.Debug.LogWarning("Response not contains entry!");
                return null;
            }

            public override void HandleError(Elrezo.Http.Response r)
            {
                //処理いらない
            }

            /// <summary>
            /// Builds a Response around a request with the same method, path and JSON body, without
            /// sending anything.
            /// </summary>
            public Elrezo.Http.Response EmptyResponse(Elrezo.Http.HttpMethod method, string path, object bodyObject)
            {
                byte[] data = null;
                if (bodyObject != null)
                {
                    var json = jsonizer.ToJson(bodyObject);
                    data = System.Text.Encoding.UTF8.GetBytes(json);
                }
                
                var res = new Elrezo.Http.Response(
                    new Elrezo.Http.Request(method.ToString(), path, data)
                );

                return res;
            }

            struct MaintenanceResponse
            {
                public long resultCode;
                public string url;
                public string message;
            }
        }
    }

    /// <summary>
    /// Carries the server's resultCode; the exception message combines the code and the server
    /// text.
    /// </summary>
    public class APIException : Exception
    {
        public ErrorCode errorCode;

        public APIException(ErrorCode code, string message) : base(code + " : " + message)
        {
            this.errorCode = code;
        }
    }

    /// <summary>
    /// Raised when the response hashes name resources not present locally; RecoverFuture routes it
    /// to OnNewerResourceAvailable.
    /// </summary>
    public class ResourceVersionError : Exception
    {
        public Elrezo.Http.Response response;

        public ResourceVersionError(Elrezo.Http.Response res) : base("Resource version error")
        {
            response = res;
        }
    }
}
