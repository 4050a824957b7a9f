/*
 * Instantiates a treasure icon or a whole card under the window and records a display name for it,
 * which GetDisplayName returns later. Islands get the tile name plus a smaller rank suffix, items
 * their master-data name, and other types their enum name. Whole cards use the hero's main name.
 * The quantity shown comes from quantifiable owners that carry a value, and is one otherwise.
 */
using Belretec.Card;
using Belretec.Card.UI;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;
using Belretec.Common.Enum;

namespace Belretec.Treasure.UI
{
    public class TreasureImageBuilder : BuilderBase<ITreasureIconOwner>
    {
        [SerializeField] private RectTransform window;
        private string displayName;
        
        public override void Build(ITreasureIconOwner owner)
        {
            var builder = TreasurePartsInstantiater.TreasureImage(window.transform);
            builder.Build(owner);
            // Runs after builder.Build, which resets the quantity to one, so the quantity set here
            // is the one displayed.
            BuildTreasure(owner, builder);
        }

        public void BuildForWholeCard(long cardId)
        {
            var builder = CardPartsInstantiater.WholeCard(window.transform);
            builder.Build(cardId);

            var cardData = CardStorage.Instance.GetDataById(cardId);
            if (cardData.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindCardData(cardId));
                return;
            }

            displayName = cardData.Value.HeroData.Value.mainName;
        }

        void BuildTreasure(ITreasureIconOwner owner, TreasureImage builder)
        {
            var tEnumValue = (TreasureEnum)owner.TreasureType;
            if (tEnumValue == TreasureEnum.Island)
            {
                BuildTile(owner.TreasureTileId, builder);
            }
            else if (tEnumValue == TreasureEnum.Item)
            {
                // If no item record exists, displayName keeps its earlier value, which may be null
                // or a previous build's name.
                ItemStorage.Instance.GetDataByItemType(owner.TreasureItemType)
                .Foreach((item) =>
                    {
                        displayName = string.Format("{0}", item.name);
                    });
            }
            else
            {
                displayName = string.Format("{0}", tEnumValue.Name());
            }
            
            var quantifiableOwner = owner as IQuantifiableTreasureIconOwner;
            // A non-quantifiable owner and a null Quantity both give 1; an owner with Quantity 5
            // shows ×5.
            var quantity = quantifiableOwner?.Quantity != null ?
                quantifiableOwner.Quantity.Value :
                1;
            
            builder.SetQuantity(quantity);
        }

        void BuildTile(long tileId, TreasureImage builder)
        {
            var tileData = TileStorage.Instance.GetDataById(tileId);
            var tileRankData = tileData.FlatMap(tile => tile.TileRankData);
            var tileName = tileData.Map(tile => tile.tileName).GetOrElse(string.Empty);
            // The rank suffix is wrapped in a size-25 tag; a missing rank omits the suffix, and a
            // missing tile leaves only the suffix.
            var tileRank = tileRankData
                .Map(rank => string.Format("<size=25>ランク{0}</size>", rank.rankName))
                .GetOrElse(string.Empty);
            displayName = string.Format("{0}{1}", tileName, tileRank);
        }
        
        public string GetDisplayName()
        {
            // Null means no build has set a name yet, for example an item whose record was missing
            // on the first build.
            if (displayName == null)
            {
                Debug.LogError("DisplayName has not yet been set!");
                return null;
            }
            
            return displayName;
        }
    }
}
