/*
 * Represents one present-box entry and turns it into display data. treasureType selects the kind:
 * the Is* flags and GetName test it against fixed codes. GetName reads the matching detail part
 * (cardInfo, tileInfo or itemInfo) and resolves it through CardStorage, TileStorage or
 * ItemStorage, or formats quantity directly for the count-only kinds. The interface members pass
 * the type code and part ids on, with -1 for a missing part.
 */
using System;
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Treasure;
using Belretec.Common.Storage;


namespace Belretec.Network.API.Models
{
    /// <summary>
    /// プレゼントボックスに保存されているお宝の情報を保持するためのクラス.
    /// </summary>
    [InfoType("PresentBoxInfo")]
    public class PresentBoxInfo : InfoBase, ITreasureIconOwner, IQuantifiableTreasureIconOwner
    {
        /// <summary>
        /// ID.
        /// </summary>
        public long                  id;

        /// <summary>
        /// タイトル.
        /// </summary>
        public string                title;

        /// <summary>
        /// 本文.
        /// </summary>
        public string                body;

        /// <summary>
        /// プレゼントの種類(？).
        /// </summary>
        public int                   treasureType;

        /// <summary>
        /// 個数.
        /// </summary>
        public int                   quantity;

        /// <summary>
        /// プレゼントを開けたかどうか.
        /// true:  開けた
        /// false: 開けていない
        /// </summary>
        public bool                  opened;

        /// <summary>
        /// プレゼントを開けた時間.
        /// まだプレゼントを開けていない場合は、0を返す.
        /// </summary>
        public DateTime              openTime;

        /// <summary>
        /// プレゼントが取得された時間.
        /// </summary>
        public DateTime              created;

        /// <summary>
        /// カード情報
        /// </summary>
        public PresentBoxCardInfo      cardInfo;

        /// <summary>
        /// タイル情報
        /// </summary>
        public PresentBoxTileInfo      tileInfo;

        /// <summary>
        /// あいてむ情報
        /// </summary>
        public PresentBoxItemInfo      itemInfo;

        /// <summary>
        /// トランザクション種別
        /// </summary>
        public int          transactionType;

        public PresentBoxInfo()
        {
        }

        public PresentBoxInfo(long                  id,
                              string                title,
                              string                body,
                              int                   treasureType,
                              int                   quantity,
                              bool                  opened,
                              DateTime              openTime,
                              DateTime              created,
                              PresentBoxCardInfo      cardInfo,
                              PresentBoxTileInfo      tileInfo,
                              PresentBoxItemInfo      itemInfo,
                              int                   transactionType)
        {
            this.id = id;
            this.title = title;
            this.body = body;
            this.treasureType = treasureType;
            this.quantity = quantity;
            this.opened = opened;
            this.openTime = openTime;
            this.created = created;
            this.cardInfo = cardInfo;
            this.tileInfo = tileInfo;
            this.itemInfo = itemInfo;
            this.transactionType = transactionType;
        }

        public override string ToString()
        {
            return "PresentBoxInfo ( " +
                       "id: " + this.id + ", " +
                       "title: " + this.title + ", " +
                       "body: " + this.body + ", " +
                       "treasureType: " + this.treasureType + ", " +
                       "quantity: " + this.quantity + ", " +
                       "opened: " + this.opened + ", " +
                       "openTime: " + this.openTime + ", " +
                       "created: " + this.created + ", " +
                       "cardInfo: " + this.cardInfo + ", " +
                       "tileInfo: " + this.tileInfo + ", " +
                       "itemInfo: " + this.itemInfo + ", " +
                       "transactionType: " + this.transactionType + ")";
        }

        /// <summary>
        /// Each flag compares treasureType with one fixed code, and GetName switches on the same
        /// codes, so adding a kind means updating both. A code outside them leaves every flag
        /// false.
        /// </summary>
        public bool     IsCard                          { get { return this.treasureType == 3; } }
        public bool     IsIsland                        { get { return this.treasureType == 4; } }
        public bool     IsItem                          { get { return this.treasureType == 5; } }
        public bool     IsRation                        { get { return this.treasureType == 12; } }
        public bool     IsGold                          { get { return this.treasureType == 11; } }
        public bool     IsGem                           { get { return this.treasureType == 10; } }

        /// <summary>
        /// Picks the text by treasureType. Codes 3, 4 and 5 go through storage lookups, codes 10,
        /// 11 and 12 format quantity with digit grouping, and any other code gives a placeholder.
        /// For example, code 11 with quantity 1500 puts 1,500 before the gold label.
        /// </summary>
        public string   GetName() {
            switch (this.treasureType) {
            // Only the part matching the code is passed on; the other two parts are not read in
            // this branch.
            case 3:      return this.GetCardName(this.cardInfo);
            case 4:      return this.GetTileName(this.tileInfo);
            case 5:      return this.GetItemName(this.itemInfo, this.quantity);
            case 11:     return "{0:#,0}ゴールド".Fmt(this.quantity);
            case 10:     return "{0:#,0}ジェム".Fmt(this.quantity);
            case 12:     return "食料{0:#,0}個".Fmt(this.quantity);
            default:
                return "？？？";
            }
        }

        /// <summary>
        /// Joins the hero's main name and the rarity mnemonic with no separator. A missing hero or
        /// rarity leaves its half empty, and an unknown card id yields an empty string.
        /// </summary>
        private string  GetCardName(PresentBoxCardInfo cardInfo) {
            return CardStorage.Instance.GetDataById(cardInfo.cardId).Map(card =>
                "{0}{1}".Fmt (card.HeroData.Map(hero => hero.mainName).GetOrElse(string.Empty),
                              card.RarityData.Map(rarity => rarity.mnemonic).GetOrElse(string.Empty))
            ).GetOrElse(string.Empty);
        }

        /// <summary>
        /// Joins the tile name, a fixed rank label and the rank name. Missing rank data shows "0",
        /// and an unknown tile id yields an empty string.
        /// </summary>
        private string  GetTileName(PresentBoxTileInfo tileInfo) {
            return TileStorage.Instance.GetDataById(tileInfo.tileId).Map(tile =>
                "{0}ランク{1}".Fmt (tile.tileName, tile.TileRankData.Map(rank => rank.rankName).GetOrElse("0"))
            ).GetOrElse(string.Empty);
        }

        /// <summary>
        /// Appends x and the grouped quantity to the item name, so quantity 2500 reads as the name
        /// followed by x2,500. An unknown itemType yields an empty string.
        /// </summary>
        private string  GetItemName(PresentBoxItemInfo itemInfo, int quantity) {
            return ItemStorage.Instance.GetDataById(itemInfo.itemType).Map(item =>
                "{0}x{1:#,0}".Fmt (item.name, quantity)
            ).GetOrElse(string.Empty);
        }

        #region ITreasureOwner

        /// <summary>
        /// Part ids fall back to -1 when their part is null, the sentinel OwnedTileInfo also
        /// returns.
        /// </summary>
        public int                  TreasureType        { get { return this.treasureType; } }
        public int                  TreasureItemType    { get { return this.itemInfo == null ? -1 : this.itemInfo.itemType; } }
        public long                 TreasureCardId      { get { return this.cardInfo == null ? -1 : this.cardInfo.cardId; } }
        public long                 TreasureTileId      { get { return this.tileInfo == null ? -1 : this.tileInfo.tileId; } }

        #endregion

        #region IQuantifiableTreasureOwner

        /// <summary>
        /// The int field converts to int?, so this never reports an unknown count.
        /// </summary>
        public int?                 Quantity            { get { return this.quantity; } }

        #endregion
    }
}
