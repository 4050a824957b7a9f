/*
 * Answers requests from registered path patterns, without using the network. Send tries the
 * patterns in registration order and returns a completed Future for the first match, with status
 * 200 and the registered text as UTF-8 bytes. Method, headers and body are ignored, and a path
 * that matches nothing gives a failed Future.
 */
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;

using System;
using System.Text.RegularExpressions;

using System.Collections.Generic;

namespace Elrezo.Http.Dummy {

public class DummyHttpClient : AbstractHttpClient {

	List<Tuple2<Regex,string>> matchers = new List<Tuple2<Regex,string>>();

    public DummyHttpClient () {
	}

	/// <summary>
	/// Patterns are unanchored, so "user" also matches "/api/users/1"; because the first match
	/// wins, more specific patterns should be registered first.
	/// </summary>
	public void Register(string pathRegex, string response) {
		this.matchers.Add(Tuples.Tuple(new Regex(pathRegex),response));
	}
    	
	public override Future<Response> Send (HttpMethod method, string path, Dictionary<string,string> headers, byte[] body) {
		foreach (var matcher in matchers) {
			if (matcher.V1.IsMatch(path)) {
                Response r = new Response(null);
                r.status = 200;

                r.bytes = System.Text.Encoding.UTF8.GetBytes(matcher.V2);
                return FutureFactory.Success(r);
            }
        }

        return FutureFactory.Error<Response>(new System.Exception("Matcher not found for path:" + path));
    }
}
}
