/*
 * Base class for island singletons that start in two phases: LateStart runs the subclass's
 * DoLateStart coroutine to its end, then attaches event handlers and sets isStarted. Until then
 * Update skips DoUpdateWhenStarted.
 */
using System.Collections;
using UnityEngine;

namespace Belretec.Island
{
    public abstract class IslandDirector<T> : IslandSingletonMonoBehaviour<T>
        where T : IslandDirector<T>
    {
        protected bool isStarted = false;

        public IEnumerator LateStart()
        {
            yield return StartCoroutine(DoLateStart());

            AddEventHandlers();

            isStarted = true;
        }

        protected abstract IEnumerator DoLateStart();

        private void Update()
        {
            if (!isStarted)
            {
                return;
            }

            DoUpdateWhenStarted();
        }

        protected abstract void DoUpdateWhenStarted();

        /// <summary>
        /// DoOnDestroy runs first in every case; when LateStart never finished, the method returns
        /// before RemoveEventHandlers and base.OnDestroy.
        /// </summary>
        protected override void OnDestroy()
        {
            DoOnDestroy();

            if (!isStarted)
            {
                return;
            }

            RemoveEventHandlers();

            base.OnDestroy();
        }

        protected abstract void DoOnDestroy();

        protected abstract void AddEventHandlers();
        protected abstract void RemoveEventHandlers();
    }
}
