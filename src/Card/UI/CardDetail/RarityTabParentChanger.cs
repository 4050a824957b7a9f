/*
 * Binds one rarity tab to the scene's current rarity. At Start it subscribes to rarity changes and
 * then places the tab under the selecting parent when the new rarity equals its own, and under the
 * unselecting parent otherwise.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class RarityTabParentChanger : AutoMoveParentChanger
    {
        /// <summary>
        /// Uses the same values 1 to 5 as the RarityState constants, so the cast comparison with
        /// the root's rarity lines up.
        /// </summary>
        public enum Rarity
        {
            Hero = 1,
            Rare = 2,
            SuperRare = 3,
            Epic = 4,
            Legend = 5,
        }

        [SerializeField] private RarityTabParentChanger.Rarity rarity;

        private bool isInitialized = false;

        private void Start()
        {
            this.Init();
        }

        private void Init()
        {
            if (this.isInitialized)
            {
                return;
            }
            this.isInitialized = true;

            CardDetailRoot.GetInstance(this.gameObject.scene).onRarityChanged += this.OnRarityChanged;
            // Applies the current rarity once at start; the -1 old value is ignored by the
            // handler.
            this.OnRarityChanged(-1, CardDetailRoot.GetInstance(this.gameObject.scene).CurrentRarity);
        }

        private void OnRarityChanged(int currentRarity, int newRarity)
        {
            if (newRarity == (int)this.rarity)
            {
                this.ChangeSelectingParent();
            }
            else
            {
                this.ChangeUnselectingParent();
            }
        }
    }
}
