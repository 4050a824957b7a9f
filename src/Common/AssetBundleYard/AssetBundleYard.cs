/*
 * Stacks convenience bases over a more general AssetBundleYard with five type parameters, and each
 * layer fixes one choice. Keys are used directly as paths. Loaded objects are kept without
 * conversion. The dictionary is either a plain Dictionary keyed by string or, in
 * WeakAssetBundleYard, a WeakDictionary. TYard is the concrete subclass itself, passed down
 * through every layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.AssetBundleYard
{
    public abstract class AssetBundleYard<TYard, TObject> : AssetBundleYard<TYard, TObject, Dictionary<string, TObject>>
        where TYard : AssetBundleYard<TYard, TObject>
        where TObject : Object
    {
    }

    public abstract class AssetBundleYard<TYard, TObject, Dict>
        : AssetBundleYard<TYard, TObject, TObject, Dict>
        where TYard : AssetBundleYard<TYard, TObject, Dict>
        where TObject : Object
        where Dict : IDictionary<string, TObject>, new()
    {
        /// <summary>
        /// The source and stored types are the same here, so the conversion returns its input.
        /// </summary>
        protected override TObject ConvertObject(TObject objFrom)
        {
            return objFrom;
        }
    }

    public abstract class AssetBundleYard<TYard, TObjectFrom, TObjectTo, Dict> : AssetBundleYard<TYard, string, TObjectFrom, TObjectTo, Dict>
        where TYard : AssetBundleYard<TYard, TObjectFrom, TObjectTo, Dict>
        where TObjectFrom : Object
        where TObjectTo : Object
        where Dict : IDictionary<string, TObjectTo>, new()
    {
        /// <summary>
        /// The key string is used as the path unchanged.
        /// </summary>
        protected override string ConvertKeyToPath(string key)
        {
            return key;
        }
    }

    public abstract class WeakAssetBundleYard<TYard, TObject> : AssetBundleYard<TYard, TObject, Collections.WeakDictionary<string, TObject>>
        where TYard : WeakAssetBundleYard<TYard, TObject>
        where TObject : Object
    {
    }
}
