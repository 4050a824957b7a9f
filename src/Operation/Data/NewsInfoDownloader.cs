/*
 * Fetches the news list JSON from the static page host and always reports through the callback,
 * whatever the outcome.
 */
using UnityEngine;
using UnityEngine.Experimental.Networking;
using System;
using System.Collections;
using Belretec.Network;

namespace Belretec.Operation.Data {
    public class NewsInfoDownloader {
        public static IEnumerator Download(Action<NewsJson> callback) {
            // Builds the address from StaticPageUrl with the fixed path "/news/list.json".
            var json_url = "{0}{1}".Fmt(NetworkConfig.StaticPageUrl, "/news/list.json");
            var www = UnityWebRequest.Get(json_url);
            yield return www.Send();

            // On a network error the caller gets a default NewsJson, whose result code is 0,
            // instead of an exception.
            if (www.isError) {
                callback.SafeCall(new NewsJson());
                yield break;
            }

            var result = www.downloadHandler.text;
            // A null parse result also falls through to the default NewsJson below, so callers see
            // failure only as result code 0.
            var response = NetworkMaster.Instance.Jsonizer.FromJson<NewsJson>(result);
            if (response != null) {
                callback.SafeCall(response);
                yield break;
            }
            callback.SafeCall(new NewsJson());
        }
    }
}
