/*
 * Turns typed requests into calls on a wrapped HttpClient and maps each Response into a Future of
 * a typed result. The Get and Post overloads all go through Send, which serializes any body object
 * to UTF-8 JSON, while PostBinary sends raw bytes as given. ResponseMapFunc parses a 2xx body as
 * JSON, lets the subclass choose the payload through ExtractDataElement, then converts that
 * payload to T with the jsonizer. For any other status the subclass's HandleError runs first, and
 * then a NetworkException or InternalServerError is thrown.
 */
using Elrezo.Concurrent;
using Elrezo.Http;
using Elrezo.Json;
using Elrezo.Util;
using UnityEngine;

namespace Elrezo.Core {

public abstract class ObjectHttpClient {

    protected HttpClient client;
    protected Jsonizer jsonizer;

    public ObjectHttpClient (HttpClient client, Jsonizer jsonizer) {
        this.client = client;
        this.jsonizer = jsonizer;
    }

    public HttpClient InnerClient {
        get { return client; }
    }

    public Future<T> Get<T> (string path) {
        return Send<T>(HttpMethod.GET, path, null);
    }

    public Future<T> Get<T> (string path, params string[] getParams) {
        path = StringUtil.MakeUrl(path, getParams);
        return Send<T>(HttpMethod.GET, path, null);
    }

    public Future<T> Post<T> (string path) {
        return Send<T>(HttpMethod.POST, path, null);
    }

    public Future<T> Post<T> (string path, object bodyObject) {
        return Send<T>(HttpMethod.POST, path, bodyObject);
    }

    public Future<T> PostBinary<T> (string path, byte[] data) {
        var f = client.Send(HttpMethod.POST, path, null, data);
        return f.Map<T>(ResponseMapFunc<T>);
    }

    /// <summary>
    /// Virtual so subclasses can change how requests are sent; no headers are passed from here, and
    /// a null bodyObject sends no body.
    /// </summary>
    public virtual Future<T> Send<T> (HttpMethod method, string path, object bodyObject) {
        byte[] body = null;
        if (bodyObject != null) {
            string bodyStr = jsonizer.ToJson(bodyObject);
            body = System.Text.Encoding.UTF8.GetBytes(bodyStr);
        }

        var future = client.Send(method, path, null, body);

        return future.Map<T>(ResponseMapFunc<T>);

    }

    protected T ResponseMapFunc<T> (Response r) {

        int status = r.status;
        // Only 200 to 299 counts as success; a 304 or a 101 falls through to the error branch
        // below.
        if (200 <= status && status < 300) {
            // success
            // parse and tranform
            object o;
            try {
                // Parse failures are logged with the raw body and then rethrown unchanged, so the
                // Future fails with the parser's own exception.
                o = Jsonize.Deserialize(r.Text);
            } catch {
                Debug.LogError("Fail to parse response.Not json." + r.Text);
                throw;
            }
            object json = ExtractDataElement(o);
            T ret;
            try {
                ret = (T)jsonizer.FromJsonObject(typeof(T), json);
            } catch (System.Exception ex) {
                UnityEngine.Debug.Log("Wrong json format:" + r.Text);
                throw ex;
            }
            return ret;
        } else {
            // For example, 404 gives NetworkException, while 500, 302 or 101 all give
            // InternalServerError.
            if (400 <= status && status < 500) {
                // client error
                HandleError(r);
                throw new NetworkException(r);

            } else {
                // server error
                HandleError(r);
                throw new InternalServerError(r.Text, r);
            }
        }
    }

    /// <summary>
    /// Receives the whole parsed response tree and returns the part to convert to T; whatever it
    /// returns goes straight to jsonizer.FromJsonObject.
    /// </summary>
    public abstract object ExtractDataElement (object responseBodyJsonObject);

    /// <summary>
    /// Runs before the exception is thrown for every non-2xx status; the throw still happens after
    /// it returns.
    /// </summary>
    public abstract void HandleError (Response r);

}

/// <summary>
/// Carries the status code and the full Response; ResponseMapFunc throws it only for 4xx replies.
/// </summary>
public class NetworkException : System.Exception {
    public int httpStatusCode;

    public Response response;

    public NetworkException (Response res) : base("Network seems to down") {
        this.httpStatusCode = res.status;
        response = res;
    }

}

/// <summary>
/// Carries the body text and the Response for non-2xx replies outside the 4xx range.
/// </summary>
public class InternalServerError : System.Exception {
    public string responseBody;
    public Response response;

    public InternalServerError (string responseBody, Response res) : base ("Internal server error") {
        this.responseBody = responseBody;
        response = res;
    }
}


}
