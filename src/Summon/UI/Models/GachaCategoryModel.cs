/*
 * Builds one summon category from its gacha family and event: button image paths keyed by category
 * id, a GachaSummaryModel holding the family's gachas, the event's start date and the category's
 * sorting order. GachaEntranceModel creates one per category id and sorts them by sortingOrder,
 * and SpeficiedGachaCategory uses HasAvailableGacha to decide which category can be picked.
 */
using System;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;

namespace Belretec.Summon.UI.Models
{
    public class GachaCategoryModel
    {
        public long gachaCategoryId;
        public long gachaFamilyId;

        public GachaSummaryModel summaryModel;

        public string typeButtonOnImagePath;
        public string typeButtonOffImagePath;

        public DateTime startDate;
            
        public long sortingOrder;
        
        private const string OnButtonImagePath = "Summon/Parts/{0}/Buttons/ButtonON";
        private const string OffButtonImagePath = "Summon/Parts/{0}/Buttons/ButtonOff";

        public GachaCategoryModel(GachaFamilyData gachaFamilyData, long eventId)
        {
            gachaCategoryId = gachaFamilyData.gachaCategoryId;
            gachaFamilyId = gachaFamilyData.id;

            SetImagePath(gachaCategoryId);
            SetSummaryModels(eventId);
            
            // Falls back to MinimumStartDate when the events cache is empty.
            startDate = AllEventsCache.Instance.SafeGet()
                .Map(response => response.eventInfo.events.Find(ev => ev.id == eventId))
                .Map(eventInfo => eventInfo.startDate)
                .GetOrElse(GachaEntranceModel.MinimumStartDate);
            
            // Categories missing from GachaCategoryStorage get sortingOrder 0.
            sortingOrder = GachaCategoryStorage.Instance.GetDataById(gachaCategoryId)
                .Map(data => data.sortingOrder)
                .GetOrElse(0);
        }

        private void SetImagePath(long categoryId)
        {
            // Fills the category id into the {0} slot, e.g. 12 gives
            // Summon/Parts/12/Buttons/ButtonON.
            typeButtonOnImagePath = OnButtonImagePath.Fmt(categoryId);
            typeButtonOffImagePath = OffButtonImagePath.Fmt(categoryId);
        }

        private void SetSummaryModels(long eventId)
        {
            var gachaModels = GachaStorage.Instance.GetDataByGachaFamilyId(gachaFamilyId);
            summaryModel =  new GachaSummaryModel(gachaCategoryId, eventId, gachaModels);
        }

        /// <summary>
        /// ガチャが引ける条件が満たされているか
        /// </summary>
        public bool HasAvailableGacha()
        {
            // Counts only remaining draws, not cost or event dates; an empty gacha list gives
            // false.
            return summaryModel.gachaModels.Any(gachaModel => gachaModel.IsAvailable());
        }
    }
}
