/*
 * Scene root of the present box: it owns the builder and the variables, maps each state number to
 * a click handler component, and drives startup. Start refreshes four user caches in sequence,
 * then sets the default variables, then builds the UI and loads the first page. That order matters
 * because the builder reads the page and filter that Init sets.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using System.Collections;
using UnityEngine;

namespace Belretec.PresentBox {
    /// <summary>
    /// Plain int constants, used as the state keys for ChangeState, the child dictionary and the
    /// state listeners.
    /// </summary>
    public class PresentBoxState
    {
        public const int Normal = 1;
        public const int Waiting = 2;
    }

    public class PresentBoxUIRoot : UIPrefabRoot<PresentBoxUIRoot, PresentBoxUIChildRoot>, IHomeSingletonMonoBehaviour {
        [SerializeField]
        private PresentBoxUIBuilder uiBuilder;

        [SerializeField]
        private PresentBoxUIVariables variables;

        public static PresentBoxUIRoot Instance {
            get {
                return OneSceneSingletonMonoBehaviourInstanceGetter<PresentBoxUIRoot>.GetInstance();
            }
        }

        public override int DefaultState { get { return PresentBoxState.Normal; } }
        public PresentBoxUIBuilder UIBuilder { get { return uiBuilder; } }
        public PresentBoxUIVariables Variables { get { return variables; } }

        private IEnumerator Start() {
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(new RequestInfoBase[] {
                BaseCache<UserStatusCache, UserStatusResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedItemsCache, OwnedItemsResponseInfo>.Instance.UpdateCacheRequest()
            }));

            variables.Init();

            yield return StartCoroutine(uiBuilder.InstantiateUI());
        }

        protected override void SetChildRoot() {
            // Both handlers are added to this GameObject and keyed by the same numbers ChangeState
            // receives.
            childDictionary.Add(PresentBoxState.Normal, gameObject.AddComponent<PresentBoxUINormalState>());
            childDictionary.Add(PresentBoxState.Waiting, gameObject.AddComponent<PresentBoxUIWaitingState>());
        }
    }
}
