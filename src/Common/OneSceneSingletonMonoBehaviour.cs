/*
 * Maps each marker interface to the one scene where singletons implementing it live, and resolves
 * Instance for such singletons through that scene. TryGetScenePath finds the first marker
 * interface that T implements. The instance getter passes the resulting ScenePath to
 * SingletonMonoBehaviour<T>.GetInstance, or logs an error and returns null when T implements none
 * of the markers.
 */
using System;
using System.Collections.Generic;
using Belretec.Battle;
using Belretec.Home;
using Belretec.Island;
using Belretec.Quest;
using Belretec.Summon;
using Belretec.Title;
using UnityEngine;

namespace Belretec.Common
{
    /// <summary>
    /// OneSceneなSingletonが存在できるシーンを定義する
    /// </summary>
    public static class OneSceneSingletonMonoBehaviourDictionary
    {
        // ここにOneSceneなSingletonを定義する
        private static readonly Dictionary<System.Type, ScenePath> sceneDictionary = new Dictionary<Type, ScenePath>
            {
            {typeof(IIndependentSingletonMonoBehaviour),   ScenePath.IndependentSingletonMonoBehaviours},
            {typeof(ITitleSingletonMonoBehaviour),         ScenePath.Title},
            {typeof(IHomeSingletonMonoBehaviour),          ScenePath.Home},
            {typeof(IIslandSingletonMonoBehaviour),        ScenePath.Island},
            {typeof(IBattleSingletonMonoBehaviour),        ScenePath.Battle},
            {typeof(IQuestSingletonMonoBehaviour),         ScenePath.Quest},
            {typeof(ISummonSingletonMonoBehaviour),        ScenePath.SummonEffect},
            };

        /// <summary>
        /// Scans the table for a marker interface that T implements. If T implements more than one,
        /// the match depends on the Dictionary's enumeration order, which its contract does not
        /// define.
        /// </summary>
        public static bool TryGetScenePath<T>(out ScenePath scenePath) where T : SingletonMonoBehaviour<T>
        {
            foreach (var kvp in sceneDictionary)
            {
                //Dictionaryの継承先かどうかをチェック
                if (kvp.Key.IsAssignableFrom(typeof(T)))
                {
                    scenePath = kvp.Value;
                    return true;
                }
            }

            // The out parameter must be assigned on every path, so the default value is returned
            // alongside false.
            scenePath = default(ScenePath);
            return false;
        }
    }

    public static class OneSceneSingletonMonoBehaviourInstanceGetter<T> where T : SingletonMonoBehaviour<T>
    {
        /// <summary>
        /// A missing mapping is reported through the log and yields null, so callers must handle a
        /// null instance.
        /// </summary>
        public static T GetInstance()
        {
            ScenePath scenePath;
            if (OneSceneSingletonMonoBehaviourDictionary.TryGetScenePath<T>(out scenePath))
            {
                return SingletonMonoBehaviour<T>.GetInstance(scenePath);
            }

            Debug.LogError($"SingletonMonoBehaviour {typeof(T).Name} has no path in the OneScene dictionary!");
            return null;
        }
    }
     

    /// <summary>
    /// OneSceneなSingleton
    /// HomeシーンやTitleシーンなど、ゲーム内でただ1つのシーンに存在し続けるクラス、
    /// あるいはクラスを派生元にもつクラスが継承する。
    /// </summary>
    public abstract class OneSceneSingletonMonoBehaviour<T> : SingletonMonoBehaviour<T> where T : OneSceneSingletonMonoBehaviour<T>
    {
        /// <summary>
        /// Protected, so only derived singleton types can be constructed.
        /// </summary>
        protected OneSceneSingletonMonoBehaviour(){}

        /// <summary>
        /// 定義したパスからシーンを取得しインスタンスを返す
        /// </summary>
        public new static T Instance
        {
            get
            {
                // Hides the base Instance, so access through this type always looks up the scene
                // mapped in OneSceneSingletonMonoBehaviourDictionary.
                return OneSceneSingletonMonoBehaviourInstanceGetter<T>.GetInstance();
            }
        }
         
    }
}
