/*
 * Rebuilds the present box scroll view when the page's id list changes. The Changing event only
 * sets a flag, and the next Update rebuilds from PresentBoxIdsOnPage.Value, centering on the first
 * of those ids that is currently visible. IsPrepared turns true once the view reports an
 * initialization finished and is never reset. The handler is attached in Start and detached in
 * OnDestroy, both through PresentBoxUIRoot.Instance.Variables.
 */
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.PresentBox
{
    public class PresentBoxUIScrollViewRoot : MonoBehaviour, IPlaneUIStarter
    {
        [SerializeField]
        private PresentBoxScrollView presentBoxScrollView;

        [SerializeField]
        private RectTransform emptyScrollViewMessageParent;

        private const string EmptyScrollViewMessage = "該当するプレゼントはありません";

        /// <summary>
        /// Set by the Changing handler and cleared in Update, so several changes within one frame
        /// cause a single rebuild.
        /// </summary>
        private bool needUpdate = false;

        /// <summary>
        /// Lets the empty-list message be handed to the view only once, on the first rebuild.
        /// </summary>
        private bool isEmptyScrollViewMessageSet = false;

        private bool isPrepared = false;

        private void Start()
        {
            AddEventHandlers();
        }

        private void AddEventHandlers()
        {
            // When Variables is null this logs an error and subscribes to nothing, so the view is
            // never built by this component.
            var variables = PresentBoxUIRoot.Instance.Variables;
            if (variables == null)
            {
                Debug.LogError("cannot access present box UI variables");
                return;
            }

            variables.PresentBoxIdsOnPage.Changing += OnPresentBoxIdsOnPageChanging;
        }

        private void OnDestroy()
        {
            RemoveEventHandlers();
        }

        private void RemoveEventHandlers()
        {
            // Both null checks let OnDestroy finish without errors when the root singleton or its
            // variables are null.
            if (PresentBoxUIRoot.Instance == null)
            {
                return;
            }

            var variables = PresentBoxUIRoot.Instance.Variables;
            if (variables == null)
            {
                return;
            }

            variables.PresentBoxIdsOnPage.Changing -= OnPresentBoxIdsOnPageChanging;
        }

        /// <summary>
        /// The ids passed in are ignored; the rebuild reads the current Value instead.
        /// </summary>
        private void OnPresentBoxIdsOnPageChanging(IEnumerable<long> ids)
        {
            needUpdate = true;
        }

        private void Update()
        {
            if (!needUpdate)
            {
                return;
            }
            needUpdate = false;

            UpdateScrollView();
        }

        private void UpdateScrollView()
        {
            // Example: with page ids [5, 8, 9] where only 8 and 9 are on screen, 8 becomes the
            // initial id, centered. If none are visible, the initial id stays null.
            var presentBoxIds = PresentBoxUIRoot.Instance.Variables.PresentBoxIdsOnPage.Value.ToList();

            long? visiblePresentBoxInfoId = null;
            foreach (var presentBoxInfoId in presentBoxIds)
            {
                if (presentBoxScrollView.IsVisibleItem(presentBoxInfoId))
                {
                    visiblePresentBoxInfoId = presentBoxInfoId;

                    break;
                }
            }

            if (!isEmptyScrollViewMessageSet)
            {
                isEmptyScrollViewMessageSet = true;
                presentBoxScrollView.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
            }

            presentBoxScrollView.Init(
                presentBoxIds,
                new ScrollViewInitParameter()
                    .SetInitialIdAndPosition(visiblePresentBoxInfoId, InitialPosition.Center)
                    .SetCallbackInitFinished(() => isPrepared = true)
            );
        }

        public bool IsPrepared { get { return isPrepared; } }
    }
}
