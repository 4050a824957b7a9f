/*
 * Displays a captain's detail panel while a touch is held. ShowDetail activates the panel and
 * hands the captain to the CaptainDetailBuilder on the same object. Update then refreshes the
 * parameters and status icons every frame, and deactivates the panel once no touch remains.
 */
using Belretec.Common;
using System;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI.CardDetail;

namespace Belretec.Battle
{
    public class CaptainDetail : MonoBehaviour
    {
        [Serializable]
        class Parameters
        {
            public long selectingCardId = -1;
        }

        CaptainDetailBuilder uiBuilder;

        /// <summary>
        /// Looks up the builder on first use and caches it. If none is attached, it logs an error
        /// and returns null, and the lookup is tried again on the next access.
        /// </summary>
        CaptainDetailBuilder UIBuilder
        {
            get
            {
                if (uiBuilder != null)
                    return uiBuilder;

                uiBuilder = GetComponent<CaptainDetailBuilder>();

                if (uiBuilder == null)
                    Debug.LogError("Cannot find " + typeof(CaptainDetailBuilder).Name);

                return uiBuilder;

            }
        }
        CaptainGUI ownerCaptainGUI;
        /// <summary>
        /// Runs only while the panel is active, because HideDetail deactivates the object and that
        /// stops these per-frame refreshes.
        /// </summary>
        void Update()
        {
            if (!TouchUtil.GetFirstTouch().HasValue)
            {
                HideDetail();
				return;
            }
                
            if (ownerCaptainGUI != null)
            {
                var c = ownerCaptainGUI.Captain;
                UIBuilder.UpdateParameter(c);
                UIBuilder.UpdateStatus(c);
            }
        }

        public void ShowDetail(CaptainGUI captainGUI)
        {
            gameObject.SetActive(true);
            SetCaptain(captainGUI);
        }

        public void HideDetail()
        {
            gameObject.SetActive(false);
        }

        void SetCaptain(CaptainGUI captainGUI)
        {
            ownerCaptainGUI = captainGUI;
            var sprite = captainGUI.CardSprite;
            var frame = captainGUI.DetailFramePrefab;
            var captain = captainGUI.Captain;

            UIBuilder.SetCaptain(captain, sprite, frame);
        }
    }
}
