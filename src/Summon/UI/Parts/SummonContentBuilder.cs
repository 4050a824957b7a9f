/*
 * Builds the content area for one gacha family. It loads the family's prefab asynchronously from
 * its content path, instantiates it, builds every PlayGachaButtonBuilder inside, and parents the
 * result under contentParent. IsBuilding stays true while a load is pending, so callers can poll
 * it and wait. A later Build for the same family only refreshes the existing buttons. Build also
 * points the detail button at the matching category's URL.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Summon.UI.Models;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;

namespace Belretec.Summon.UI.Parts
{
    public class SummonContentBuilder : MonoBehaviour
    {
        public bool IsBuilding { get; protected set; }

        [SerializeField] private DetailButton detailButton;
        [SerializeField] private Badge badgePrefab;

        private GachaSummaryModel currentSummaryModel;
        [SerializeField] private RectTransform contentParent;
        /// <summary>
        /// Null until the first Build, so the first call always takes the loading path.
        /// </summary>
        private long? gachaFamilyId;
        private GameObject content;

        public void Build(GachaEntranceModel gachaEntranceModel, long gachaFamilyId)
        {
            // Repeating the current family keeps the existing content and only rebuilds its
            // buttons with the new model.
            if (this.gachaFamilyId == gachaFamilyId && this.gachaFamilyId != null)
            {
                // コンテンツの再作成はせず、更新のみ
                Refresh(gachaEntranceModel);
                return;
            }
            // The ID is stored before loading, so any later call with this ID goes to Refresh,
            // even if this load produced no content.
            this.gachaFamilyId = gachaFamilyId;
            LoadContentPrefab(gachaEntranceModel, gachaFamilyId);
            SetDetailButton(gachaEntranceModel, gachaFamilyId);
        }

        private void LoadContentPrefab(GachaEntranceModel gachaEntranceModel, long gachaFamilyId)
        {
            var gachaFamilyOption = GachaFamilyStorage.Instance.GetDataById(gachaFamilyId);
            // An unknown family returns before IsBuilding is set, so anything polling it does not
            // wait.
            if (gachaFamilyOption.IsEmpty)
            {
                return;
            }
            var gachaFamilyData = gachaFamilyOption.Get();

            // Set before the coroutine starts and cleared on both paths of the load callback.
            IsBuilding = true;
            StartCoroutine(AssetDownloadManager.Instance.LoadAsync<GameObject>(
                path: gachaFamilyData.ContentPath,
                onLoad: objectOption =>
                {
                    if (objectOption.IsEmpty)
                    {
                        IsBuilding = false;
                        return;
                    }

                    // The old content is destroyed only after the new prefab has arrived, so a
                    // failed load leaves the previous content in place.
                    if (content != null)
                    {
                        Destroy(content);
                    }
                    content = Instantiate(objectOption.Get());

                    var builders = content.GetComponentsInChildren<PlayGachaButtonBuilder>();
                    foreach (var builder in builders)
                    {
                        // Each button receives the entrance model captured by this Build call.
                        builder.Build(gachaEntranceModel, badgePrefab);
                    }

                    content.SetParent(contentParent.transform);

                    IsBuilding = false;
                }));
        }

        /// <summary>
        /// Does nothing until some content has been loaded.
        /// </summary>
        public void Refresh(GachaEntranceModel gachaEntranceModel)
        {
            if (content == null)
            {
                return;
            }
            var builders = content.GetComponentsInChildren<PlayGachaButtonBuilder>();
            foreach (var builder in builders)
            {
                builder.Build(gachaEntranceModel, badgePrefab);
            }
        }

        private void SetDetailButton(GachaEntranceModel gachaEntranceModel, long gachaFamilyId)
        {
            if (detailButton == null)
            {
                return;
            }

            // Uses the detail URL of the category whose gachaFamilyId matches; when no category
            // matches, the button keeps its previous URL.
            var categoryOption = gachaEntranceModel.categoryList.FirstOpt(category => gachaFamilyId == category.gachaFamilyId);
            if (categoryOption.IsEmpty)
            {
                return;
            }
            var category = categoryOption.Get();
            detailButton.Build(category.summaryModel.detailURL);
        }
    }
}
