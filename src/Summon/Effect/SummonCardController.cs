/*
 * Keeps one prebuilt display object per distinct reward and moves it between a stage parent and a
 * waiting parent. PreloadCardAssets builds each reward once, keys it by RewardModel and parks it
 * inactive under the waiting transform. AppearCard and DisappearCard later look up the same key
 * and reparent the object, so they need the preload to have run for that reward. ClearCards
 * destroys every object and empties the map, and isNew gates the NEW badge image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Common.AssetBundleYard;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;

namespace Belretec.Summon.Effect
{
    public class SummonCardController : MonoBehaviour
    {
        /// <summary>
        /// カードデータ。会話用とリソースロード用
        /// </summary>
        struct RewardModel
        {
            /// <summary>
            /// GetRewardModel sets only the fields that match the reward's kind and leaves the rest
            /// at 0, so equality in practice compares the kind tag and one id.
            /// </summary>
            public int treasureType;
            public long cardId;
            public long tileId;
            public int itemType;

            public override bool Equals(object obj)
            {
                return obj is RewardModel &&
                       treasureType == ((RewardModel)obj).treasureType &&
                       cardId == ((RewardModel)obj).cardId &&
                       tileId == ((RewardModel)obj).tileId &&
                       itemType == ((RewardModel)obj).itemType;
            }

            public override int GetHashCode()
            {
                // XOR of the four field hashes. Equal models always hash equal, which is what the
                // Dictionary key needs.
                return treasureType.GetHashCode() ^
                    cardId.GetHashCode() ^
                    tileId.GetHashCode() ^
                    itemType.GetHashCode();
            }
        };

        private const string GachaRewardTreasurePath = "Prefabs/Summon/Parts/GachaRewardTreasure";

        [SerializeField]
        private Transform stageTransform;
        [SerializeField]
        private Transform waitingTransform;
        [SerializeField]
        private Image newImage;
        private GameObject gachaRewardTreasurePrefab;

        /// <summary>
        /// Maps each reward key to its built object. Duplicates of the same reward share one entry
        /// and one object.
        /// </summary>
        private Dictionary<RewardModel, Transform> actors = new Dictionary<RewardModel, Transform>();

        public bool isNew;

        /// <summary>
        /// カードデータに必要なアセットを事前にロードしておく
        /// </summary>
        /// <param name="rewards">カードリスト</param>
        /// <returns>ロードが終わった感</returns>
        public IEnumerator PreloadCardAssets(IEnumerable<RewardTreasureInfo> rewards)
        {
            // Rewards are built one at a time, each waiting for its build before the next
            // starts.
            foreach (var reward in rewards)
            {
                var rewardData = GetRewardModel(reward);

                //ロード済みならスキップ
                if (actors.ContainsKey(rewardData))
                {
                    // Because of this skip, a ten-draw holding three copies of one card builds
                    // that card only once.
                    continue;
                }
                Component treasure;
                if (reward.IsCard)
                {
                    // A card reward builds a whole card under the stage and waits until the
                    // builder stops loading before the card is parked.
                    WholeCardBuilder builder = CardPartsInstantiater.WholeCard(stageTransform);
                    builder.Build(rewardData.cardId);
                    yield return new WaitWhile(() => builder.IsLoading);
                    treasure = builder;
                }
                else
                {
                    // Every non-card reward takes this path, including island and unrecognised
                    // ones. The prefab is loaded on first need and cached in the field.
                    if (gachaRewardTreasurePrefab == null)
                    {
                        gachaRewardTreasurePrefab = Resources.Load<GameObject>(GachaRewardTreasurePath);
                    }

                    // Items are shown by their treasure image.
                    GachaRewardTreasure rewardTreasure = Instantiate(gachaRewardTreasurePrefab, stageTransform).GetComponent<GachaRewardTreasure>();
                    rewardTreasure.Init(reward);
                    yield return null;
                    treasure = rewardTreasure;
                }

                // SetParent with false keeps local coordinates, so zeroing them first puts the
                // object at the waiting parent's origin. Index 0 makes it the first child. Move
                // does not change the inactive state set here.
                treasure.transform.localPosition = Vector3.zero;
                treasure.transform.SetParent(waitingTransform, false);
                treasure.transform.SetSiblingIndex(0);
                treasure.gameObject.SetActive(false);
                actors.Add(rewardData, treasure.transform);
            }
        }

        /// <summary>
        /// 開放して良いカードアセットを解放する
        /// </summary>
        public void ClearCards()
        {
            foreach (var actor in actors.Values)
            {
                // An object that was already destroyed compares equal to null in Unity, so its
                // entry is skipped.
                if (actor != null)
                {
                    Destroy(actor.gameObject);
                }
            }
            actors.Clear();
        }

        private void Move(Transform actor, Transform dest)
        {
            actor.localPosition = Vector3.zero;
            actor.SetParent(dest, false);
            actor.SetSiblingIndex(0);
        }

        /// <summary>
        /// カードを伝票に乗せる
        /// </summary>
        /// <param name="reward"></param>
        public void AppearCard(RewardTreasureInfo reward)
        {
            // The Dictionary indexer throws KeyNotFoundException when this reward was not
            // preloaded.
            Move(actors[GetRewardModel(reward)], stageTransform);
        }

        /// <summary>
        /// カードを伝票から降ろす
        /// </summary>
        /// <param name="reward"></param>
        public void DisappearCard(RewardTreasureInfo reward)
        {
            Move(actors[GetRewardModel(reward)], waitingTransform);
        }

        public void ShowCardNew()
        {
            SetVisibleCardNew(true);
        }

        public void HideCardNew()
        {
            SetVisibleCardNew(false);
        }

        public void SetVisibleCardNew(bool visible)
        {
            // For example, isNew false with visible true keeps the badge hidden.
            newImage.gameObject.SetActive(isNew && visible);
        }

        private RewardModel GetRewardModel(RewardTreasureInfo reward)
        {
            // Cards get tag 3 with their card id, items get 5 with their item type, and islands
            // get 4 with their tile id. Any other reward keeps its own treasure type with zero
            // ids, so all such rewards of one type share a key. Island and unknown rewards also
            // log an error.
            var rewardData = default(RewardModel);
            if (reward.IsCard)
            {
                rewardData.treasureType = 3;
                rewardData.cardId = reward.TreasureCardId;
            }
            else if (reward.IsItem)
            {
                rewardData.treasureType = 5;
                rewardData.itemType = reward.TreasureItemType;
            }
            else if (reward.IsIsland)
            {
                Debug.LogError("unexpected reward {0}".Fmt(reward));
                rewardData.treasureType = 4;
                rewardData.tileId = reward.TreasureTileId;
            }
            else
            {
                Debug.LogError("unexpected reward {0}".Fmt(reward));
                rewardData.treasureType = reward.reward.treasureType;
            }

            return rewardData;
        }
    }
}
