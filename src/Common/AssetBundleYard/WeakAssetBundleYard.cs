/*
 * Yard whose key is already the path and whose loaded object is stored unchanged, in a
 * LinkedDictionary.
 */
using Elrezo;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Belretec.Common.AssetBundleYard
{
    public abstract class WeakAssetBundleYard<TYard, TObj>
        : AssetBundleYard<TYard, string, TObj, TObj, LinkedDictionary<string, TObj>>
        where TObj : Object
        where TYard : WeakAssetBundleYard<TYard, TObj>
    {
        protected override string ConvertKeyToPath(string path)
        {
            return path;
        }

        protected override TObj ConvertObject(TObj objFrom)
        {
            return objFrom;
        }
    }
}
