/*
 * Base type for response models, with a fixed ToString.
 */
using Belretec.Network;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.Network
{
    [InfoType("ResponseInfoBase")]
    public class ResponseInfoBase : InfoBase
    {
        public override string ToString()
        {
            return "ResponseInfoBase()";
        }
    }
}
