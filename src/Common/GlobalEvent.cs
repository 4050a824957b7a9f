/*
 * Holds shared do-nothing delegates: one taking no arguments, one taking a single T.
 */
using System;
using UnityEngine;

namespace Belretec.Common
{
    public static class GlobalEvent
    {
		internal static readonly Action EmptyEvent = () => {};
    }

    public static class GlobalEvent<T>
    {
		internal static readonly Action<T> EmptyEvent = (a) => {};
    }
}
