/*
 * Pairs a request with an optional typed success handler. Try is called with a response and
 * forwards it to the handler only when the response is of the expected type.
 */
using System;
using Belretec.Network;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.Network
{
    [InfoType("RequestInfoBase")]
    public abstract class RequestInfoBase : InfoBase
    {
        public abstract void Try(ResponseInfoBase response);

        public override string ToString()
        {
            return "RequestInfoBase()";
        }
    }
 
    public class RequestInfoBase<T> : RequestInfoBase where T: class
    {
        private Action<T> responseAction;
        private Type responseType = typeof(T);

        /// <summary>
        /// Replaces any handler set earlier and returns this, so it can be chained onto
        /// construction.
        /// </summary>
        public RequestInfoBase<T>    OnSuccess(Action<T> action)
        {
            this.responseAction = action;
            return this;
        }

        public override void Try(ResponseInfoBase response)
        {
            // A missing handler or a response of another type is silently ignored.
            if( responseAction != null && response is T )
            {
                responseAction(response as T);
            }
        }
    }
 
}
