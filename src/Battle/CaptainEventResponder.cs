/*
 * Opens and closes captain detail panels from pointer input on a captain portrait. Pressing shows
 * the owning player's panel for this captain and hides the other player's panel. Releasing hides
 * both, and leaving hides both only once the pointer is outside the portrait's rect. Panels are
 * reached through the captain's owner and that owner's other player, and a null panel is ignored.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Battle
{
    [RequireComponent(typeof(CaptainGUI))]
    public class CaptainEventResponder : EventResponder
    {
        public CaptainDetail Detail { get { return CaptainGUI.Captain.Owner.gui.captainDetail; } }
        public CaptainDetail OtherDetail { get { return CaptainGUI.Captain.Owner.OtherPlayer.gui.captainDetail; } }
        private static float maxDetailPosY = 850;

        private static float detailHeight = 716;
        private CaptainGUI captainGUI;

        /// <summary>
        /// Fetched lazily so that the pointer handlers work even if they run before DoStart.
        /// RequireComponent makes sure a CaptainGUI exists on the object.
        /// </summary>
        CaptainGUI CaptainGUI
        {
            get
            {
                if (captainGUI == null)
                {
                    captainGUI = GetComponent<CaptainGUI>();
                }
                return captainGUI;
            }
        }

        protected override void DoStart()
        {
            base.DoStart();
            captainGUI = CaptainGUI;
        }

        RectTransform m_rectTransform;
        RectTransform rectTransform
        {
            get
            {
                if (m_rectTransform == null)
                {
                    m_rectTransform = GetComponent<RectTransform>();
                }
                return m_rectTransform;
            }
        }
        float placeableAreaHeight;

        /// <summary>
        /// Space for the detail panel is the reference height minus 716, capped at 850 and floored
        /// at 0. A height of 1334 gives 618, 1920 gives 850, and 600 gives 0. This reads
        /// BattleGUI.Resolution, so BattleGUI's Awake must already have run.
        /// </summary>
        public void Init()
        {
            placeableAreaHeight = Math.Max(0, Mathf.Min(maxDetailPosY, CaptainGUI.Captain.Singletons.battleGUI.Resolution.y - detailHeight));
        }

        private void HideDetail(CaptainDetail detail)
        {
            if (detail != null)
                detail.HideDetail();
        }

        private void ShowDetail(CaptainDetail detail, CaptainGUI gui)
        {
            if (detail != null)
                detail.ShowDetail(gui);
        }

        protected override void OnPointerUp(PointerEventData eventData)
        {
            HideDetail(OtherDetail);
            HideDetail(Detail);
        }

        /// <summary>
        /// Leaving this responder's area does not close the panels while the pointer is still over
        /// the portrait's rect.
        /// </summary>
        protected override void OnPointerExit(PointerEventData eventData)
        {
            if (!IsOnCaptainPortrait(eventData))
            {
                HideDetail(OtherDetail);
                HideDetail(Detail);
            }
        }

        protected override void OnPointerDown(PointerEventData eventData)
        {
            HideDetail(OtherDetail);
            ShowDetail(Detail, CaptainGUI);
        }

        protected bool IsOnCaptainPortrait(PointerEventData eventData)
        {
            return rectTransform.IsOnRectTransform(eventData.position);
        }
    }
}
