/*
 * Builds the filter groups used by owned-card lists by registering the rarity, weapon and lock
 * groups with the PreservedFilterGroups base, which receives the UI id through the constructor.
 * SetFirstSettings applies nothing for any UI id.
 */
using Belretec.Common.Storage.Local;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// Ownded Card Info List 用のフィルタグループのインスタンスを保持するクラスです。
    /// 追加する際には、
    /// CreateDefaultFilterGroupList() に AddFilterGroup を追加してください。
    /// </summary>
    public class OwnedCardInfoFilterGroups : PreservedFilterGroups<OwnedCardInfo, Filter<OwnedCardInfo>, FilterGroup<OwnedCardInfo, Filter<OwnedCardInfo>>>
    {
        public OwnedCardInfoFilterGroups(UIUsingSortAndFilter uiId) : base(uiId)
        {
        }

        protected override void CreateDefaultFilterGroupList()
        {
            // Groups are registered in this order: rarity, weapon, lock.
            AddFilterGroup(new OwnedCardInfoFilterGroupRarity());
            AddFilterGroup(new OwnedCardInfoFilterGroupWeapon());
            AddFilterGroup(new OwnedCardInfoFilterGroupLock());
        }

        protected override void SetFirstSettings(UIUsingSortAndFilter uiId)
        {

        }
    }
}
