/*
 * Attaches an aura instance to every CaptainUnitBody in the scene at Start, and lets inspector
 * fields or the Show properties switch the charge and head parts of those auras. The setters only
 * mark the state as changed. Update reapplies the current flags to every aura once per change and
 * then clears the mark. The toggles are only written from the serialized flags at Start.
 */
using System;
using Belretec;
using Belretec.CharacterBody;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Belretec.Battle.Test
{
    public class CaptainAuraTest : MonoBehaviour
    {
        [SerializeField] private CaptainAura auraPrefab = null;

        [SerializeField] private Toggle chargeToggle = null;
        [SerializeField] private Toggle baseToggle = null;
        [SerializeField] private Toggle headToggle = null;

        [SerializeField] private bool updated = false;
        [SerializeField] private bool showChargeAura = false;
        [SerializeField] private bool showBaseAura = false;
        [SerializeField] private bool showHeadAura = false;
        
        private System.Collections.Generic.List<CaptainUnitBody> captains = new System.Collections.Generic.List<CaptainUnitBody>();
        private System.Collections.Generic.List<CaptainAura> auraList = new System.Collections.Generic.List<CaptainAura>();

        private void Start()
        {
            // Only captains present when Start runs are collected; captains added later get no
            // aura.
            var arr = UnityEngine.Object.FindObjectsOfType<Belretec.CharacterBody.CaptainUnitBody>();
            this.captains.AddRange(arr);
            
            foreach (var captain in this.captains)
            {
                // One aura per captain, with the current flags applied at once so the first frame
                // matches the inspector.
                var cur = Instantiate(this.auraPrefab);
                cur.SetCaptain(captain, false);
                this.auraList.Add(cur);
                this.SwitchAura(cur);
            }
            
            if(this.chargeToggle != null) this.chargeToggle.isOn = this.showChargeAura;
            if(this.baseToggle != null) this.baseToggle.isOn = this.showBaseAura;
            if(this.headToggle != null) this.headToggle.isOn = this.showHeadAura;

        }

        /// <summary>
        /// Setting this to true makes the next Update reapply the flags to all auras.
        /// </summary>
        public bool Updated
        {
            get { return this.updated; }
            set { this.updated = value; }
        }
        public bool ShowChargeArea
        {
            get { return this.showChargeAura; }
            set
            {
                this.showChargeAura = value;
                this.updated = true;
            }
        }
        public bool ShowBaseAura
        {
            get { return this.showBaseAura; }
            set
            {
                this.showBaseAura = value;
                this.updated = true;
            }
        }
        public bool ShowHeadAura
        {
            get { return this.showHeadAura; }
            set
            {
                this.showHeadAura = value;
                this.updated = true;
            }
        }

        private void Update()
        {
            // Frames without a change skip the loop entirely.
            if (!this.updated) return;

            foreach(var aura in this.auraList)
            {
                this.SwitchAura(aura);

            }
            this.updated = false;
        }
        private void SwitchAura(CaptainAura aura)
        {
            aura.EnableCharge(this.showChargeAura);
            aura.headObject.SetActive(this.showHeadAura);

        }
    }
}
