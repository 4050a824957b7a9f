/*
 * A lazily created plain singleton that forwards coroutine calls to the scene's CoroutinePool. It
 * also tracks scene coroutines and stops them when SceneTransitionManager raises BeforeSceneLoad.
 * The private constructor subscribes to that event when Instance is first read, so
 * SceneTransitionManager must be reachable at that moment. Scene coroutines are collected in a
 * HashSet and cleared after each stop pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI
{
   /// <summary>
   /// Coroutine の Wrapper
   /// - 内部で HashSet を利用したいのでシングルトン実装推奨 
   /// </summary>
   public class CoroutineRunner
   {
      /// <summary>
      /// The subscription happens only once, because the instance is created only once and kept in
      /// a static field.
      /// </summary>
      private CoroutineRunner()
      {
         OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.BeforeSceneLoad
            += OnBeforeSceneLoadEvent;
      }

      void OnDestroy()
      {
         // The null check avoids touching the manager when it is already gone.
         if (OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance != null)
         {
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.BeforeSceneLoad
               -= OnBeforeSceneLoadEvent;
         }
      }

      private static CoroutineRunner instance;

      public static CoroutineRunner Instance
      {
         get
         {
            // The runner is created on first read and then reused. The constructor's event
            // subscription therefore runs once per instance.
            if (instance == null)
            {
               instance = new CoroutineRunner();
            }

            return instance;
         }
      }

      #region Coroutine 操作

      public Coroutine SafeStartCoroutine(IEnumerator routine, Action callback = null)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeStartCoroutine(routine, callback);
      }

      public Coroutine SafeDoAfterSeconds(float seconds, Action action)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeDoAfterSeconds(seconds, action);
      }

      public Coroutine SafeDoOnNextFrame(Action action)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeDoOnNextFrame(action);
      }

      public Coroutine SafeDoOnNextFrame(IEnumerator routine, Action callback = null)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeDoOnNextFrame(routine, callback);
      }

      public Coroutine SafeDoAfterEndOfFrame(Action action)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeDoAfterEndOfFrame(action);
      }

      public void SafeStopCoroutine(IEnumerator routine)
      {
         // This calls StopCoroutine directly on the pool component, bypassing its virtual
         // SafeStopCoroutine.
         OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.StopCoroutine(routine);
      }

      public void SafeStopCoroutine(Coroutine coroutine)
      {
         OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.StopCoroutine(coroutine);
      }

      /// <summary>
      /// routines, 完了は、 routines の全てが完了した時点
      /// routines が空の場合は、フレームをまたがずに Callback が呼ばれるので注意
      /// </summary>
      public Coroutine SafeStartCoroutinesParallel(List<IEnumerator> routines, Action callback = null)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeStartCoroutinesParallel(routines, callback);
      }

      /// <summary>
      /// routines を前から順番に実施、全体の完了は、routines の末尾の時点
      /// routines が空の場合は、フレームをまたがずに Callback が呼ばれるので注意
      /// </summary>
      public Coroutine SafeStartCoroutinesSequential(List<IEnumerator> routines, Action callback = null)
      {
         return OneSceneSingletonMonoBehaviour<CoroutinePool>.Instance.SafeStartCoroutinesSequential(routines, callback);
      }

      #endregion

      #region Scene とともに破棄される Coroutine

      /// <summary>
      /// The set holds coroutines started through SafeStartSceneCoroutine. Entries are not removed
      /// when a coroutine finishes, only in StopAllSceneCoroutine, so finished coroutines stay in
      /// the set until the next scene load.
      /// </summary>
      private HashSet<Coroutine> sceneCoroutines = new HashSet<Coroutine>();

      public Coroutine SafeStartSceneCoroutine(IEnumerator routine, Action callback = null)
      {
         // The coroutine is registered after it starts, so a routine that finishes in its first
         // step is still added to the set.
         var c = SafeStartCoroutine(routine, callback);
         AddSceneCoroutine(c);
         return c;
      }

      /// <summary>
      /// Runs before every scene load, so any coroutine started with SafeStartSceneCoroutine is cut
      /// off at that point.
      /// </summary>
      public void OnBeforeSceneLoadEvent(object sender, SceneTransitionManager.SceneEventArgs e)
      {
         StopAllSceneCoroutine();
      }

      private void AddSceneCoroutine(Coroutine cr)
      {
         if (!sceneCoroutines.Contains(cr))
         {
            sceneCoroutines.Add(cr);
         }
      }

      private void StopAllSceneCoroutine()
      {
         foreach (var cr in sceneCoroutines)
         {
            // Null entries are skipped, since StartCoroutine may yield a null Coroutine that still
            // got recorded.
            if (cr != null)
            {
               Instance.SafeStopCoroutine(cr);
            }
         }

         // The set is cleared after the loop because removing entries while iterating a HashSet
         // would throw.
         sceneCoroutines.Clear();
      }

      #endregion
   }
}
