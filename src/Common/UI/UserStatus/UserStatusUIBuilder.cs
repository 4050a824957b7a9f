/*
 * Drives a status bar that shows gold, gem and ration values and switches gold and ration boost
 * effects on or off. Build must run first: it subscribes to the user-status cache's overwrite
 * event, refreshes the owned-tiles and user-status caches one after the other, marks the display
 * dirty, sets IsStarted and then applies the requested visibility. Each cache overwrite only
 * raises a flag, and LateUpdate does the redraw, so several overwrites in one frame cause a single
 * refresh.
 */
using System.Collections;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Common.UI.UserStatus
{
    public class UserStatusUIBuilder : MonoBehaviour
    {
        [SerializeField] GoldValue goldValue;
        [SerializeField] RationValue rationValue;
        [SerializeField] GemValue gemValue;

        [SerializeField] OpenCloseAnimatorOwner openCloseSwitcher;

        bool areEventHandlersAdded;
        bool needUpdateUserStatus;

        /// <summary>
        /// Desired visibility; null means Build leaves the panel as it is. Show and Hide record
        /// their choice here even before IsStarted.
        /// </summary>
        bool? isShowing = true;

        public bool IsStarted { get; private set; }

        #region Awake, destroy
        void Awake()
        {
            IsStarted = false;
        }
        #endregion

        #region Build
        public IEnumerator Build(bool? isShowing
        )
        {
            this.isShowing = isShowing;

            if (openCloseSwitcher == null)
            {
                // Falls back to a component on the same GameObject when the serialized reference
                // is unassigned, because Show and Hide dereference it.
                openCloseSwitcher = GetComponent<OpenCloseAnimatorOwner>();
            }

            AddEventHandlers();

            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                            OwnedTilesCache.Instance.UpdateCacheRequest(),
                            UserStatusCache.Instance.UpdateCacheRequest()));

            // Sets the dirty flag instead of redrawing right away, so the first refresh happens in
            // the next LateUpdate.
            OnOverwriteUserStatusCache();

            // Init completed
            IsStarted = true;

            // Only runs after IsStarted is true, so Show and Hide animate the switcher here
            // instead of just storing the state.
            if (this.isShowing != null)
            {
                if (this.isShowing == true)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }
        #endregion

        #region Events
        void OnDestroy()
        {
            RemoveEventHandlers();
        }

        void AddEventHandlers()
        {
            // The flag keeps repeated Build calls from subscribing the same handler twice.
            if (areEventHandlersAdded)
            {
                return;
            }
            areEventHandlersAdded = true;

            UserStatusCache.Instance.OnOverwrite += OnOverwriteUserStatusCache;
        }

        void RemoveEventHandlers()
        {
            if (!areEventHandlersAdded)
            {
                return;
            }
            areEventHandlersAdded = false;

            // The cache singleton may already be gone during teardown, so it is checked before
            // unsubscribing.
            if (UserStatusCache.Instance != null)
            {
                UserStatusCache.Instance.OnOverwrite -= OnOverwriteUserStatusCache;
            }
        }

        IEnumerator Start()
        {
            while (!IsStarted)
            {
                yield return null;
            }
        }

        void LateUpdate()
        {
            if (needUpdateUserStatus)
            {
                UpdateUserStatusCache();
            }
        }

        void OnOverwriteUserStatusCache()
        {
            needUpdateUserStatus = true;
        }

        void UpdateUserStatusCache()
        {
            // The flag is cleared first, so an overwrite raised during this refresh still triggers
            // another refresh in a later frame.
            needUpdateUserStatus = false;

            // The ration maximum is fixed at 10000 here, and the current ration is not set in this
            // refresh.
            SetMaxRation(10000);
            SetGold(UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gold));
            SetGem(UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));

            CheckBoost();
        }

        void CheckBoost()
        {
            // The boost is active only while its end time is after the current time, so an expired
            // boost is switched off on the next refresh.
            if (UserStatusCache.Instance.GetBoostEnd(11).After(TimeUtility.GetNow()))
            {
                goldValue.StartGoldBoost();
            }
            else
            {
                goldValue.StopGoldBoost();
            }

            if (UserStatusCache.Instance.GetBoostEnd(12).After(TimeUtility.GetNow()))
            {
                rationValue.StartRationBoost();
            }
            else
            {
                rationValue.StopRationBoost();
            }
        }

        public void SetMaxRation(int maxRation)
        {
            rationValue.SetMaxRation(maxRation);
        }

        public void SetCurrentRation(int ration, bool immediate = false)
        {
            rationValue.SetCurrentRation(ration, immediate);
        }

        public void SetGold(int gold)
        {
            goldValue.SetGold(gold);
        }

        public void SetGem(int gem)
        {
            gemValue.SetGem(gem);
        }
        #endregion

        #region Show & Hide
        public void Show()
        {
            this.isShowing = true;

            // Before IsStarted only the field changes, and a later Build replaces that field with
            // its own argument.
            if (IsStarted)
            {
                openCloseSwitcher.Show(null);

                openCloseSwitcher.Animator.SetBool("IsStarted", true);
            }
        }

        public void Hide()
        {
            this.isShowing = false;

            if (IsStarted)
            {
                openCloseSwitcher.Hide(null);

                openCloseSwitcher.Animator.SetBool("IsStarted", true);
            }
        }
        #endregion
    }
}
