/*
 * Holds what one gacha draw returned, either as rewards granted directly (tiles, cards, treasures)
 * or as entries sent to the present box. InPresent decides which view applies. When the present
 * box list has entries, the Has checks read its first entry and the direct-reward accessors return
 * None; otherwise they read the first element of the direct lists. Rank turns the reward into a
 * rarity rank, and UpdateCache pushes the direct tiles and cards into the client caches.
 */
using UnityEngine;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Network.API.Models
{
    [InfoType("GachaRewardInfo")]
    public class GachaRewardInfo : InfoBase, IEncyclopediaUpdatable,
                                   IOwnedCardUpdatable, IOwnedTileUpdatable
    {
        public List<OwnedTileAppendInfo> ownedTileAppendInfo;
        public List<OwnedCardInfo> ownedCardInfo;
        public List<TreasureGainInfo> treasure;
        public List<PresentBoxInfo> presentBoxInfo;

        public GachaRewardInfo() {}

        public GachaRewardInfo(
            List<OwnedTileAppendInfo> ownedTileAppendInfo,
            List<OwnedCardInfo> ownedCardInfo,
            List<TreasureGainInfo> treasure,
            List<PresentBoxInfo> presentBoxInfo
        ){
            this.ownedTileAppendInfo = ownedTileAppendInfo;
            this.ownedCardInfo = ownedCardInfo;
            this.treasure = treasure;
            this.presentBoxInfo = presentBoxInfo;

        }

        public override string ToString()
        {
            return "GachaRewardInfo ( "
                + "ownedTileAppendInfo: " + ownedTileAppendInfo + ", "
                + "ownedCardInfo: " + ownedCardInfo + ", "
                + "treasure: " + treasure + ", "
                + "presentBoxInfo: " + presentBoxInfo + ")";
        }

        /// <summary>
        /// Null lists are skipped here, unlike in the accessors below. Each card updates the
        /// owned-card cache and then the encyclopedia, one card at a time. Present box entries are
        /// not pushed into any cache.
        /// </summary>
        public void UpdateCache()
        {
            if (ownedTileAppendInfo != null)
            {
                ownedTileAppendInfo.ForEach(info => this.UpdateOwnedTileCache(info));
            }
            if (ownedCardInfo != null)
            {
                ownedCardInfo.ForEach(info =>
                {
                    this.UpdateOwnedCardCache(info);
                    this.UpdateEncyclopediaCache(info.cardId);
                });
            }
        }

        /// <summary>
        /// Only the first owned card is returned; any further cards in the list are reachable only
        /// through the field.
        /// </summary>
        public Option<OwnedCardInfo> OwnedCardInfo
        {
            get
            {
                if (HasCard())
                {
                    if (InPresent())
                    {
                        return Option<OwnedCardInfo>.None();
                    }
                    else
                    {
                        return Option<OwnedCardInfo>.Some(ownedCardInfo[0]);
                    }
                }
                else
                {
                    return Option<OwnedCardInfo>.None();
                }
            }
        }

        public Option<OwnedTileInfo> OwnedTileInfo
        {
            get
            {
                if (HasTile())
                {
                    if (InPresent())
                    {
                        return Option<OwnedTileInfo>.None();
                    }
                    else
                    {
                        return
                            Option<OwnedTileInfo>.Some(ownedTileAppendInfo[0].ownedTileInfo);
                    }
                }
                else
                {
                    return Option<OwnedTileInfo>.None();
                }
            }
        }

        /// <summary>
        /// Returns treasure[0] only when it is of the Item type, because the check is HasItem
        /// rather than HasTreasure. A non-item treasure gives None.
        /// </summary>
        public Option<TreasureGainInfo> Treasure
        {
            get
            {
                if (HasItem())
                {
                    if (InPresent())
                    {
                        return Option<TreasureGainInfo>.None();
                    }
                    else
                    {
                        return Option<TreasureGainInfo>.Some(treasure[0]);
                    }
                }
                else
                {
                    return Option<TreasureGainInfo>.None();
                }
            }
        }

        /// <summary>
        /// Gives the first present box entry whenever any exist, whatever its kind.
        /// </summary>
        public Option<PresentBoxInfo> PresentBoxInfo
        {
            get
            {
                if (InPresent())
                {
                    return Option<PresentBoxInfo>.Some(presentBoxInfo[0]);
                }
                else
                {
                    return Option<PresentBoxInfo>.None();
                }
            }
        }

        /// <summary>
        /// presentBoxInfo must be non-null whenever this method or any accessor built on it runs,
        /// because Count is read with no null check.
        /// </summary>
        public bool InPresent()
        {
            return presentBoxInfo.Count > 0;
        }

        public bool HasCard()
        {
            if (InPresent())
            {
                return presentBoxInfo[0].IsCard;
            }
            else
            {
                return ownedCardInfo.Count > 0;
            }
        }

        public bool HasTile()
        {
            if (InPresent())
            {
                return presentBoxInfo[0].IsIsland;
            }
            else
            {
                return ownedTileAppendInfo.Count > 0;
            }
        }

        /// <summary>
        /// In the present box case, anything that is neither a card nor an island counts as
        /// treasure, items included.
        /// </summary>
        public bool HasTreasure()
        {
            if (InPresent())
            {
                return !presentBoxInfo[0].IsCard && !presentBoxInfo[0].IsIsland;
            }
            else
            {
                return treasure.Count > 0;
            }
        }

        /// <summary>
        /// The direct case checks only treasure[0], so a second treasure of the Item type does not
        /// count.
        /// </summary>
        public bool HasItem()
        {
            if (InPresent())
            {
                return presentBoxInfo[0].treasureType == (int)TreasureEnum.Item;
            }
            else
            {
                return treasure.Count > 0 &&
                    treasure[0].treasureType == (int)TreasureEnum.Item;
            }
        }
        
        /// <summary>
        /// Returns the card's rarity rank when the reward is a card, and 1 when that card or its
        /// rarity cannot be resolved. Tiles, items and other treasures give 1, and -1 means there
        /// is nothing. The checks run in order: card first, then tile, item and treasure.
        /// </summary>
        public int Rank
        {
            get
            {
                if (HasCard())
                {
                    Option<RarityData> rarityData;
                    if (InPresent())
                    {
                        PresentBoxInfo ownedCard = this.PresentBoxInfo.Get();
                        if (!ownedCard.IsCard) { return 1; }

                        // In the present box case, the rank comes from the master card data found
                        // by the entry's card id rather than from an owned card.
                        long cardId = ownedCard.cardInfo.cardId;
                        Option<CardData> card = CardStorage.Instance.GetDataById(cardId);
                        if (card.IsEmpty) { return 1; }

                        rarityData = card.Get().RarityData;
                    }
                    else
                    {
                        rarityData = this.OwnedCardInfo.Get().RarityData;
                    }

                    if (rarityData.IsEmpty) { return 1; }

                    return (int)rarityData.Get().rank;
                }
                else if (HasTile())
                {
                    return 1;
                }
                else if (HasItem())
                {
                    return 1;
                }
                else if (HasTreasure())
                {
                    return 1;
                }

                return -1;
            }
        }
    }
}
