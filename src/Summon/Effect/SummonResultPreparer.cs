/*
 * Warms the thumbnail cache for a summon result. After the loading screen stops animating, it
 * collects the distinct card ids among the rewards and resolves each to its hero thumbnail path.
 * It then requests the thumbnails one by one, waiting for each callback before the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.AssetBundleYard;
using Belretec.Common.Storage;

namespace Belretec.Summon.Effect
{
    public class SummonResultPreparer : MonoBehaviour
    {
        IEnumerator Start()
        {
            while (SceneTransitionManager.Instance.IsLoadingScreenAnimating)
            {
                yield return null;
            }

            var argOpt = SceneTransitionManager.Instance.GetCurrentSceneArg<SummonResult>();
            if (argOpt.IsEmpty)
            {
                // Without a SummonResult argument there is nothing to prepare.
                yield break;
            }

            // Distinct drops repeated cards, and ids with no card data are skipped.
            List<string> cardThumbnailPathList = argOpt.Get().drawGachaResponseInfo.rewardInfo.treasureInfos
                .Where(info => info.IsCard)
                .Select(info => info.TreasureCardId)
                .Distinct()
                .Select(cardId => CardStorage.Instance.GetDataById(cardId))
                .Where(option => option.IsDefined)
                .Select(option => option.Get().CardHeroThumbnailImagePath)
                .ToList()
                ;

            foreach(var path in cardThumbnailPathList)
            {
                bool isLoaded = false;

                // The loaded sprite is ignored. Any callback, empty or not, counts as done.
                void callback(Elrezo.Option<Sprite> _)
                {
                    isLoaded = true;
                }

                CardYard.Instance.UseByPath(path, callback);
                while (!isLoaded)
                {
                    yield return null;
                }
            }

            Debug.Log("complete preparation for all thumbnails: count = " + cardThumbnailPathList.Count);
        }


    }
}
