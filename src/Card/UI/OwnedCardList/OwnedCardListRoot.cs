/*
 * Scene root of the owned card list, with two states: Normal and Locking. Start waits for the
 * owned cards cache to refresh, then creates the lock lists, builds the scroll view, enters
 * Normal, waits for the first scroll update and marks preparation complete. ChangeLock sends a
 * lock toggle for one card and raises LockStateChanged so the scroll items redraw their covers.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage.Local;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListRoot : 
    OwnedCardUIPrefabRoot<OwnedCardListRoot, OwnedCardListChildRoot, OwnedCardListScrollView>, 
    Belretec.Home.IHomeSingletonMonoBehaviour
    {
        [SerializeField] private RectTransform scrollTransform = null;
        [SerializeField] private RectTransform titleTransform = null;
        
        /// <summary>
        /// Raised with the toggled card id after ChangeLock, or with OwnedCardInfo.UndefinedId on
        /// any state change.
        /// </summary>
        public event LockStateChangedEventHandler LockStateChanged;
        public delegate void LockStateChangedEventHandler(long ownedCardId);

        public static OwnedCardListRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<OwnedCardListRoot>.GetInstance();

        public override int DefaultState => OwnedCardListState.Normal;

        public override UIUsingSortAndFilter UIId => UIUsingSortAndFilter.OwnedCardList;

        private IEnumerator Start()
        {
            yield return StartCoroutine(OwnedCardsCache.Instance.UpdateCache(null));
            
            // The lists must exist before the scroll view builds items, because each item builder
            // reads them in its Init.
            InitLockingLists();
            
            InstantiateUI();
            
            ChangeState(OwnedCardListState.Normal);

            var isFinished = false;
            // UpdateMainScrollView reports completion through a callback, so the coroutine polls
            // the flag once per frame until it is set.
            UpdateMainScrollView(() => isFinished = true);
            while (isFinished == false)
            {
                yield return null;
            }
            
            CompletePreparation();
        }

        private void InstantiateUI()
        {
            InstantiateScrollView();
        }
        
        private void InstantiateScrollView()
        {
            var parameters = new CardScrollViewParameters();
            parameters.sortAndFilterButtonParent = titleTransform;
            InstantiateMainScrollView(parameters, scrollTransform);
        }
        
        protected override void SetChildRoot()
        {
            // The state constants are the keys that select which child component handles clicks.
            childDictionary.Add(OwnedCardListState.Normal, gameObject.AddComponent<OwnedCardListNormalState>());
            childDictionary.Add(OwnedCardListState.Locking, gameObject.AddComponent<OwnedCardListLockingState>());
        }

        /// <summary>
        /// Ids of the card in the pending lock request; ChangeLock puts a card in at most one of
        /// these lists.
        /// </summary>
        public List<long> LockingOwnedCardIdList { get; protected set; }
        public List<long> UnlockingOwnedCardIdList { get; protected set; }

        public void InitLockingLists()
        {
            LockingOwnedCardIdList = new List<long>();
            UnlockingOwnedCardIdList = new List<long>();
            
            // Any state change drops the pending ids and notifies the items, so covers marked
            // Selecting go back to None.
            StateChanging += (int currentState, int newState) =>
            {
                LockingOwnedCardIdList.Clear();
                UnlockingOwnedCardIdList.Clear();
                LockStateChanged?.Invoke(OwnedCardInfo.UndefinedId);
            };
        }
        
        public bool ChangeLock(long ownedCardId)
        {
            var optionOwnedCardInfo = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
            if (optionOwnedCardInfo.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardId));
                // A missing card is logged and reported as locked, so the caller plays the lock
                // sound.
                return true;
            }
            var ownedCardInfo = optionOwnedCardInfo.Get();

            // Clearing first keeps each request to the single card just clicked.
            LockingOwnedCardIdList.Clear();
            UnlockingOwnedCardIdList.Clear();
            
            if(ownedCardInfo.locked)
            {
                // A locked card goes in the unlock list, and an unlocked card goes in the lock
                // list.
                UnlockingOwnedCardIdList.Add(ownedCardId);
            }
            else
            {
                LockingOwnedCardIdList.Add(ownedCardId);
            }
            
            var future = NetworkMaster.Instance.UserCardManager.Lock(LockingOwnedCardIdList, UnlockingOwnedCardIdList);
            // The request runs as a coroutine, and its result is ignored.
            StartCoroutine(future.CoComplete(result => { }));
            // The event is raised right after the request starts, without waiting for its result.
            LockStateChanged?.Invoke(ownedCardId);

            // Returns the card's new locked state. For example, a card with locked set to true
            // returns false, and the caller plays the unlock sound.
            return !ownedCardInfo.locked;
        }
    }
}
