/*
 * Maps a treasure owner's numeric type to the icon path, display name and frame and background
 * colors used by treasure UI. Gems, gold and ration use a formatted item-directory path. Item,
 * card and island types look up their master data and fall back to an empty string when the record
 * is missing. Unknown types log an error and also return empty.
 */
using System;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Treasure
{
    public static class TreasureUtility
    {
        /// <summary>
        /// Both placeholders take the same argument, so the directory and file names match.
        /// </summary>
        static readonly string ImageDir = "Item/{0}/{0}";

        public static string GetThumbnaiTreasureImagePath(ITreasureIconOwner owner)
        {
            switch (owner.TreasureType)
            {
                // Gems, gold and ration use fixed icons; for example Gold becomes
                // "Item/Gold1/Gold1".
                case (int)Common.Enum.TreasureEnum.Gem:
                    return string.Format(ImageDir, "Gem1");
                case (int)Common.Enum.TreasureEnum.Gold:
                    return string.Format(ImageDir, "Gold1");
                case (int)Common.Enum.TreasureEnum.Ration:
                    return string.Format(ImageDir, "FoodIcon");
                case (int)Common.Enum.TreasureEnum.Item:
                    // Items are looked up by the owner's item type, while cards and tiles are
                    // looked up by their IDs.
                    var item = ItemStorage.Instance.GetDataByItemType(owner.TreasureItemType);
                    if (item.IsEmpty)
                    {
                        return string.Empty;
                    }
                    
                    return item.Get().IconImagePath;
                case (int)Common.Enum.TreasureEnum.Card:
                    var card = CardStorage.Instance.GetDataById(owner.TreasureCardId);
                    if (card.IsEmpty)
                    {
                        return string.Empty;
                    }
                    
                    return card.Get().CardHeroThumbnailImagePath;
                case (int)Common.Enum.TreasureEnum.Island:
                    var tile = TileStorage.Instance.GetDataById(owner.TreasureTileId);
                    if (tile.IsEmpty)
                    {
                        return string.Empty;
                    }
                    
                    return tile.Get().TileImagePath;
                default:
                    Debug.LogError("undefined treasure enum: " + owner.TreasureType);
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Every known type resolves its name from the treasure record keyed by the type value
        /// itself, so two different cards get the same generic name; the specific card, tile or
        /// item is not consulted.
        /// </summary>
        public static string GetTreasureName(ITreasureIconOwner owner)
        {
            switch (owner.TreasureType)
            {
                case (int)Common.Enum.TreasureEnum.Card:
                case (int)Common.Enum.TreasureEnum.Island:
                case (int)Common.Enum.TreasureEnum.Item:
                case (int)Common.Enum.TreasureEnum.Gem:
                case (int)Common.Enum.TreasureEnum.Gold:
                case (int)Common.Enum.TreasureEnum.Ration:
                    return TreasureStorage.Instance.GetDataById(owner.TreasureType)
                        .Map(treasure => treasure.name)
                        .GetOrElse(string.Empty);
                default:
                    Debug.LogError("undefined treasure enum: " + owner.TreasureType);
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Delivers frame and background colors through the callback rather than returning them.
        /// When no treasure record exists for the type, it logs a warning and the callback never
        /// runs, so receivers keep their previous colors.
        /// </summary>
        public static void ApplyColor(ITreasureIconOwner owner, Action<Color, Color> callback)
        {
            var data = TreasureStorage.Instance.GetDataById(owner.TreasureType);
            if (data.IsEmpty)
            {
                Debug.LogWarning(string.Format("TreasureData not found. {0}", owner.TreasureType));
                return;
            }
            
            var mainColor = data.Get().Color;
            // Non-island treasures use one color for both; for example gold passes its record's
            // color twice.
            Color32 subColor = mainColor;
            if (owner.TreasureType == (int)Common.Enum.TreasureEnum.Island)
            {
                // For islands the background takes the color of the treasure type the tile itself
                // carries; a missing tile or treasure record gives gray.
                subColor = TileStorage.Instance.GetDataById(owner.TreasureTileId)
                    .FlatMap(tile => TreasureStorage.Instance.GetDataById(tile.treasureType))
                    .Map(treasure => treasure.Color)
                    .GetOrElse(Color.gray);
            }
            
            callback.SafeCall<Color, Color>(mainColor, subColor);
        }
    }
}
