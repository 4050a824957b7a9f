/*
 * Shows or hides the island's common UI according to the island state. Start waits frame by frame
 * until this scene's PlaneParentUIRoot and its Switcher exist, then subscribes to island state
 * changes and applies the current state. Hiding plays the hide animation at once. Showing is
 * deferred: it marks the UI as wanted and waits for the switcher's next StartOpenNewUI, which
 * plays the show animation if the UI is still wanted and then unsubscribes.
 */
using Belretec.Common;
using System.Collections;
using UnityEngine;
using Belretec.Common.UI;
using Belretec.Home;

namespace Belretec.Island.UI.IslandCommon
{
    public class IslandCommonUIRoot : MonoBehaviour
    {
        [SerializeField]
        OpenCloseAnimatorOwner openCloseAnimatorOwner = default;

        bool shouldShow = true;

        IEnumerator Start()
        {
            while (SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene) == null)
            {
                yield return null;
            }

            while (SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).Switcher == null)
            {
                yield return null;
            }

            AddHandler();
            // The current state is applied here because the subscription only catches later
            // changes.
            ShowOrHide(IslandSceneRoot.Instance.CurrentState);
        }

        void OnDestroy()
        {
            RemoveHandler();
        }

        void AddHandler()
        {
            IslandSceneRoot.Instance.StateChanging += OnStateChanging;
        }

        void RemoveHandler()
        {
            if (IslandSceneRoot.Instance != null)
            {
                IslandSceneRoot.Instance.StateChanging -= OnStateChanging;
            }
        }

        void OnStateChanging(int currentState, int newState)
        {
            ShowOrHide(newState);
        }

        void ShowOrHide(int state)
        {
            if (IslandStateFunctions.ShouldShowIslandCommonUI(state))
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        void Show()
        {
            shouldShow = true;
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).Switcher.StartOpenNewUI += OnStartOpenNewUI;
        }

        void OnStartOpenNewUI()
        {
            // A Hide that comes between Show and this event clears shouldShow, so the UI stays
            // hidden.
            if (shouldShow)
            {
                openCloseAnimatorOwner.Show();
            }
            // The root can be gone during scene teardown, and then no unsubscribe is attempted.
            if (SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene) != null)
            {
                SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).Switcher.StartOpenNewUI -= OnStartOpenNewUI;
            }
        }

        void Hide()
        {
            shouldShow = false;
            openCloseAnimatorOwner.Hide();
        }
    }
}
