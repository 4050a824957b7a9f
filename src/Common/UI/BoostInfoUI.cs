/*
 * Displays one boost's kind, effect and remaining time, and hides itself when that boost has no
 * time left. Setup runs on Start and again whenever SetBoostType changes the type. It reads the
 * remaining time from the user status cache, fills the labels, and starts a coroutine that
 * refreshes the time text once a second until the time runs out.
 */
using System;
using System.Collections;

using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models.Responses;

using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    public class BoostInfoUI : MonoBehaviour
    {
        private static readonly string KindFormat = "{0}ブースト";

        [SerializeField]
        private Text effectText;

        [SerializeField]
        private Text kindText;

        [SerializeField]
        private Text remainTimeText;

        [SerializeField]
        private BoostType boostType;

        /// <summary>
        /// Handle of the running refresh loop. Setup keeps it so it can stop the old loop before
        /// starting another; without that, changing the type would leave two loops writing the same
        /// label.
        /// </summary>
        private Coroutine coroutine;

        public void Start()
        {
            Setup();
        }

        public void SetBoostType(BoostType boostType)
        {
            this.boostType = boostType;
            Setup();
        }

        private void Setup()
        {
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }

            UserStatusCache cache = UserStatusCache.Instance;
            TimeSpan remainTime = cache.GetBoostRemainingTime(boostType);

            // Returns before the loop starts, so an expired boost leaves no coroutine running.
            if (remainTime.TotalSeconds <= 0)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            string itemName;
            switch(boostType)
            {
                case BoostType.Exp:
                    itemName = "経験値";
                    break;
                case BoostType.Gold:
                    itemName = "ゴールド";
                    break;
                // Any type other than Exp and Gold falls back to the food label.
                default:
                    itemName = "食料";
                    break;
            }

            kindText.text = KindFormat.Fmt(itemName);
            // The effect text does not depend on the boost type; it always reads +50%.
            effectText.text = "+{0}%".Fmt(Mathf.FloorToInt(50f));

            coroutine = StartCoroutine(UpdateLoop());
        }
        
        private IEnumerator UpdateLoop()
        {
            UserStatusCache cache = UserStatusCache.Instance;

            TimeSpan remainingTime = cache.GetBoostRemainingTime(boostType);

            ShowRemainingTime(remainingTime);

            while (remainingTime.TotalMilliseconds > 0)
            {
                yield return new WaitForSeconds(1.0f);
                Debug.Log("Coroutine");
                remainingTime = cache.GetBoostRemainingTime(boostType);
                ShowRemainingTime(remainingTime);
            }

            // The last reading inside the loop may be below zero, so the label is set to an
            // explicit zero after the loop ends.
            ShowRemainingTime(new TimeSpan());
        }


        private void ShowRemainingTime(TimeSpan remainingTime)
        {
            remainTimeText.text = remainingTime.SpanToStringHMMJapanese();
        }
    }
}
