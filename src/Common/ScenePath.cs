/*
 * Wraps a scene name in a value type so code refers to scenes through named static properties
 * instead of raw strings. GetScene resolves the name through SceneManager.GetSceneByName. Equality
 * and hashing depend on the name string alone. ScenePathEqualityComparer exposes that rule for
 * dictionaries and sets. Each property builds a new value on every access, which is cheap because
 * only the name is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common
{
    public struct ScenePath
    {
        public readonly string sceneName;

        /// <summary>
        /// Private, so Create is the only way to get a ScenePath with a name; default(ScenePath)
        /// has a null sceneName.
        /// </summary>
        ScenePath(string sceneName)
        {
            this.sceneName = sceneName;
        }
        public static ScenePath Create(string name)
        {
            return new ScenePath(name);
        }
        public Scene GetScene()
        {
            // Returns an invalid Scene when no loaded scene has this name.
            return SceneManager.GetSceneByName(sceneName);
        }

        public static ScenePath SceneManagerDebug1 { get { return Create("SceneManagerDebug1"); } }
        public static ScenePath SceneManagerDebug2 { get { return Create("SceneManagerDebug2"); } }
        public static ScenePath SceneManagerDebug3 { get { return Create("SceneManagerDebug3"); } }
        public static ScenePath BattleDebug { get { return Create("BattleDebug"); } }
        public static ScenePath BattleResultDebug { get { return Create("BattleResultDebug"); } }
        public static ScenePath BattleTest { get { return Create("BattleTest"); } }
        public static ScenePath Shop { get { return Create("Shop"); } }
        public static ScenePath AssetBundleTest { get { return Create("AssetBundleTest"); } }
        /// <summary>
        /// The property name and the scene name differ here and for AssetBundleTest2, so compare by
        /// sceneName, not by property name.
        /// </summary>
        public static ScenePath AssetBundleTest1 { get { return Create("AssetBundleScene"); } }
        public static ScenePath AssetBundleTest2 { get { return Create("AssetBundleScene2"); } }
        public static ScenePath Battle { get { return Create("Battle"); } }
        public static ScenePath Quest { get { return Create("Quest"); } }
        /// <summary>
        /// Plane and Home both resolve to the scene "Home", so they compare equal.
        /// </summary>
        public static ScenePath Plane { get { return Create("Home"); } }
        public static ScenePath CardEffect { get { return Create("CardEffect"); } }
        public static ScenePath Island { get { return Create("Island"); } }
        public static ScenePath SummonEffect { get { return Create("SummonEffect"); } }
        public static ScenePath Title { get { return Create("Title"); } }
        public static ScenePath IslandEvolution { get { return Create("IslandEvolution"); } }
        public static ScenePath IndependentSingletonMonoBehaviours { get { return Create("IndependentSingletonMonoBehaviours"); } }
        public static ScenePath Home { get { return Plane; } }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // A boxed object of any other type gives false instead of throwing.
            return obj is ScenePath && Equals((ScenePath)obj);
        }

        public bool Equals(ScenePath obj)
        {
            // Ordinal, case-sensitive comparison. If this value has a null sceneName, as with
            // default(ScenePath), this throws NullReferenceException.
            return sceneName.Equals(obj.sceneName);
        }

        public override int GetHashCode()
        {
            return sceneName.GetHashCode();
        }

        /// <summary>
        /// Delegates to the typed Equals, so it follows the same name-only rule.
        /// </summary>
        public static bool operator ==(ScenePath a, ScenePath b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(ScenePath a, ScenePath b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Calls the typed Equals and GetHashCode, so ScenePath keys are compared without boxing.
    /// </summary>
    public class ScenePathEqualityComparer : IEqualityComparer<ScenePath>
    {
        public bool Equals(ScenePath x, ScenePath y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(ScenePath obj)
        {
            return obj.GetHashCode();
        }
    }
}
