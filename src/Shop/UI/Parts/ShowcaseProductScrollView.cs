/*
 * Scroll list of the showcase products in one shop category. OnClickCategory attaches the optional
 * scroll bar, loads the category's product ids from the scene's ShowcaseModelRepository,
 * initializes the list and refreshes item positions. In the gem category, GetInitParameter chooses
 * which product the list opens on. It picks the smallest gem pack that covers the gems the user
 * still needs for the pending price.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Canvas;
using Elrezo;
using UnityEngine;

namespace Belretec.Shop.UI.Parts {
    public class ShowcaseProductScrollView : SavingScrollView {
        [SerializeField] private ScrollBar scrollBar;

        public void OnClickCategory(ShopShowCaseArgument arg) {
            if(scrollBar != null) {
                scrollBar.SetScrollView(this);
            }

            var showcase = ShowcaseModelRepository.GetInstance(gameObject.scene).GetByCategory(arg.Category);
            Init(showcase.ShowcaseProductIdList, GetInitParameter(arg, showcase.ShowcaseProductIdList));
            UpdatePosition();
        }

        /// <summary>
        /// Returns null, leaving the default start position, for any category other than gems or
        /// when the id list is null or empty.
        /// </summary>
        private ScrollViewInitParameter GetInitParameter(ShopShowCaseArgument arg, List<long> showcaseProductIdList) {
            if(arg.Category != ShopShowCaseType.Gem) {
                return null;
            }
            if(showcaseProductIdList.IsNullOrEmpty()) {
                return null;
            }

            // Gems the user lacks for arg.Price; zero or negative when they already hold enough.
            var shortage = arg.Price - UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem);

            var productTreasureMap = from pair in showcaseProductIdList.ToDictionary(id => id, id => ShowcaseModelRepository.GetInstance(gameObject.scene).GetByProductId(id))
                                     where pair.Value.IsDefined
                                     orderby pair.Value.Get().treasure.quantity
                                     select pair;
            // First pack, in ascending gem quantity, whose quantity is strictly greater than the
            // shortage. Example: with a shortage of 50 and packs of 30, 60 and 120 gems, the 60
            // pack is chosen; with a shortage of 60, the 120 pack is chosen.
            var product = productTreasureMap.FirstOpt(pair => pair.Value.Get().treasure.quantity > shortage);
            // With no pack large enough, the largest defined pack is used instead, or the last id
            // in the list if no id resolves to a defined product; the chosen id is placed at the
            // top of the view.
            return new ScrollViewInitParameter().SetInitialIdAndPosition(product.Map(pair => pair.Key).GetOrElse(productTreasureMap.Count() <= 0 ? showcaseProductIdList.Last() : productTreasureMap.Last().Key), InitialPosition.Top);
        }
    }
}
