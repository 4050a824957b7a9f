/*
 * Answers API requests locally instead of over HTTP. At construction it reflects over its own
 * public methods and registers each one marked with MatchURLAttribute as a whole-path regex. Send
 * strips any query string and runs a handler whose pattern matches, filling its arguments from the
 * path, the regex match or the JSON body. A handler's result is wrapped in a JSON envelope with
 * resultCode 1 and the result under entry, unless it is raw bytes. The reply bytes come back in a
 * future after an optional lag, and a path with no handler throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Json;

using Belretec;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network.API.Dummies
{
    public class DummyBelretecHttpClient : AbstractHttpClient
    {
        private class DummyResponse
        {
            /// <summary>
            /// MountPaths anchors this pattern at both ends, so it matches whole paths only.
            /// </summary>
            public Regex urlRegex;
            public object callObject;
            public MethodInfo responseMethod;
        }

        /// <summary>
        /// Delay in milliseconds before each dummy reply completes; zero or less skips the sleep.
        /// </summary>
        public int apiLagTimeMillisecounds = 200;

        /// <summary>
        /// Filled by MountPaths in registration order, and GetAndExecuteMatchURL scans it front to
        /// back.
        /// </summary>
        private List<DummyResponse> responses = new List<DummyResponse>();

        public Jsonizer jsonizer;

        public DummyBelretecHttpClient(long userId)
        {
            // Set before RegisterResponses because GetAndExecuteMatchURL uses it both to decode
            // handler arguments and to encode replies.
            jsonizer = Jsonizer.Default;
            RegisterResponses();
        }

        /// <summary>
        /// The string parameter receives the stripped request path. No parameters remain after it,
        /// so the request body is never parsed for this handler.
        /// </summary>
        [MatchURLAttribute("/api/user/create_user")]
        public Account CreateUser(string url)
        {
            return new Account(1, "Dummy user", "dummy", "dummy");
        }

        /// <summary>
        /// Any run of digits is accepted as the last segment, as in /api/operation/news_list/3, but
        /// nothing may follow it, because the pattern is anchored.
        /// </summary>
        [MatchURLAttribute("/api/operation/news_list/[0-9]+")]
        public NewsListResponseInfo GetNewsList()
        {
            return new NewsListResponseInfo(
                new List<NewsInfo>()
                {
                    new NewsInfo(1, 1, "title", "dummy", string.Empty, default(DateTime), default(DateTime))
                }
            );
        }

        //----------------------------------------------
        // User
        //----------------------------------------------

        [MatchURLAttribute("/api/user/user")]
        public UserResponseInfo User()
        {
            // Becomes the entry value of the envelope that GetAndExecuteMatchURL builds.
            return new UserResponseInfo(
                new UserInfo(1, "belretec", string.Empty, 200, 50, 0, 0, 1, string.Empty, 0, 1)
            );
        }

        //----------------------------------------------
        // Internal function
        //----------------------------------------------

        private void RegisterResponses()
        {
            MountPaths(this);
        }

        public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] body)
        {
            // Matching and the handler call happen here, before the future is created, so a
            // handler that throws makes Send itself throw.
            byte[] data = GetAndExecuteMatchURL(path, body);
            if (data != null)
            {
                var future = AsyncFactory.Start(new Function0<Response>(() =>
                {
                    // The sleep sits inside the function given to AsyncFactory.Start, not in the
                    // body of Send.
                    if (apiLagTimeMillisecounds > 0)
                    {
                        Thread.Sleep(System.TimeSpan.FromMilliseconds(apiLagTimeMillisecounds));
                    }
                    // The response wraps no underlying request; only its bytes are set, holding
                    // either the JSON envelope or the raw binary reply.
                    var res = new Response(null);
                    res.bytes = data;
                    return res;
                }));
                return future;
            }

            throw new System.Exception("Path not found in dummy client. " + method + ": " + path);
        }

        private byte[] GetAndExecuteMatchURL(string path, byte[] body)
        {
            // Drops the query so patterns see only the path: /api/user/user?lang=ja becomes
            // /api/user/user.
            if (path.IndexOf('?') > 0)
            {
                path = path.Substring(0, path.IndexOf('?'));
            }

            object response = null;
            bool responseFound = false;
            foreach (DummyResponse dummyResponse in responses)
            {
                var match = dummyResponse.urlRegex.Match(path);
                var method = dummyResponse.responseMethod;

                if (match.Success)
                {
                    responseFound = true;
                    var parameters = method.GetParameters();
                    if (parameters.Length == 0)
                    {
                        response = method.Invoke(dummyResponse.callObject, null);
                    }
                    else
                    {
                        var firstParameter = parameters[0];
                        var args = new object[parameters.Length];
                        // offset is the index of the first argument taken from the body: 1 when
                        // the first parameter is filled from the path or the Match, otherwise 0.
                        int offset = 1;
                        if (firstParameter.ParameterType == typeof(string))
                        {
                            args[0] = path;
                        }
                        else if (firstParameter.ParameterType == typeof(Match))
                        {
                            args[0] = match;
                        }
                        else
                        {
                            offset = 0;
                        }
                        if (parameters.Length - offset == 1)
                        {
                            // With exactly one body-bound parameter, an array type is read from
                            // the body field named after that parameter, and any other type is
                            // built from the whole body.
                            var jsonObject = Jsonize.Deserialize(Encoding.UTF8.GetString(body));
                            if (parameters[offset].ParameterType.IsArray)
                            {
                                args[offset] = jsonizer.FromJsonObject(parameters[offset].ParameterType, (jsonObject as Dictionary<string, object>)[parameters[offset].Name]);
                            }
                            else
                            {
                                args[offset] = jsonizer.FromJsonObject(parameters[offset].ParameterType, jsonObject);
                            }
                        }
                        else if (parameters.Length - offset > 0)
                        {
                            // With several body-bound parameters, each is looked up in the body
                            // object by its own parameter name, which is why the request bodies
                            // use the parameter names as keys.
                            var jsonObject = Jsonize.Deserialize(Encoding.UTF8.GetString(body));
                            if (jsonObject is Dictionary<string, object>)
                            {
                                var parameterTable = (jsonObject as Dictionary<string, object>);
                                for (int i = offset; i < parameters.Length; i++)
                                {
                                    args[i] = jsonizer.FromJsonObject(parameters[i].ParameterType, parameterTable[parameters[i].Name]);
                                }
                            }
                            else
                            {
                                // A body that is not a JSON object can fill only the first
                                // body-bound parameter; the others stay null.
                                args[offset] = jsonizer.FromJsonObject(parameters[offset].ParameterType, jsonObject);
                            }
                        }
                        response = method.Invoke(dummyResponse.callObject, args);
                        break;
                    }
                }
            }
            if (!responseFound)
            {
                return null;
            }
            // A handler that returns byte[] bypasses the envelope, and its bytes are sent as they
            // are.
            if (response is byte[])
            {
                Debug.Log("Response is binary: " + path);
                return response as byte[];
            }
            else
            {
                // Every other result, null included, is wrapped as resultCode 1 with the result
                // under entry.
                string json = jsonizer.ToJson(new Dictionary<string, object>() { { "resultCode", 1 }, { "entry", response } });
                Debug.Log(json);
                return Encoding.UTF8.GetBytes(json);
            }
        }

        public void MountPaths(object target)
        {
            int count = 0;
            // GetMethods without binding flags returns public methods only, so a non-public method
            // carrying the attribute is never mounted. It also returns the methods in no defined
            // order, which sets the scan order of responses.
            foreach (var member in target.GetType().GetMethods())
            {
                // AllowMultiple lets one method carry several patterns, and each pattern becomes
                // its own entry.
                var attributes = member.GetCustomAttributes(typeof(MatchURLAttribute), true);
                foreach (var attribute in attributes)
                {
                    var apiAttribute = attribute as MatchURLAttribute;
                    var response = new DummyResponse();
                    response.urlRegex = new Regex("^" + apiAttribute.URLRegex + "$");
                    response.callObject = target;
                    response.responseMethod = member;
                    count += 1;
                    responses.Add(response);
                }
            }

            Debug.Log("Mount " + count + " pathes");
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MatchURLAttribute : System.Attribute
    {
        /// <summary>
        /// Regex text without anchors; MountPaths adds ^ and $ around it.
        /// </summary>
        public string URLRegex;

        public MatchURLAttribute(string urlRegex)
        {
            URLRegex = urlRegex;
        }
    }
}
