/*
 * Opens the modal reward result canvas and computes what it shows. Each entry point reduces its
 * source to IQuantifiableTreasureIconOwner items: present box ids from PresentBoxCache, mission
 * status ids resolved through MissionStatusCache and MissionStorage, a MissionRewardInfo, or
 * PresentBoxInfo objects. ClassifyTreasures then sums their quantities per PresentType. Open shows
 * the result as received, while OpenAsPresentToBox, used by OpenFromEventCode, shows it as sent to
 * the present box. Both load the same prefab from the scene's CanvasStack, initialize it through
 * ReceiptResultUIRoot, then call Show.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Treasure;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.PresentBox
{
    public class ReceiptResultUICanvas : AnimationUICanvasBehaviour
    {
        [SerializeField] private ReceiptResultUIRoot root;

        public override bool IsPrefab => true;

        public override bool IsModal => true;

        /// <summary>
        /// プレゼントボックスから受け取ったときに報酬を表示するキャンバスを開く
        /// </summary>
        /// <param name="presentBoxInfoIds">プレゼントボックスの情報</param>
        /// <param name="scene">どのシーンに紐づくか</param>
        /// <param name="onClose">ウィンドウを閉じたら実行する処理</param>
        public static void OpenFromPresentBox(List<long> presentBoxInfoIds, Scene scene, System.Action onClose)
        {
            var counts = GetPresentCounts(presentBoxInfoIds);
            // Opens with no additional message, so the bottom text is the base receipt line alone.
            Open(counts, string.Empty, scene, onClose);
        }

        /// <summary>
        /// 報酬種類別の数を取得します。
        /// </summary>
        /// <returns>
        /// 報酬種類別の数
        /// </returns>
        /// <param name="presentBoxInfoIds">プレゼントボックス情報のID</param>
        private static Dictionary<PresentType, int> GetPresentCounts(List<long> presentBoxInfoIds)
        {
            // Ids missing from the cache are dropped without error.
            var receivedPresentBoxInfos = presentBoxInfoIds
                .Select(presentBoxInfoId => PresentBoxCache.Instance.GetDataById(presentBoxInfoId))
                .Where(option => option.IsDefined)
                .Select(option => (IQuantifiableTreasureIconOwner)option.Get());

            return ClassifyTreasures(receivedPresentBoxInfos);
        }

        /// <summary>
        /// イベントの報酬画面の報酬の数を計算する.
        /// </summary>
        /// <param name="missionStatusIds">イベントの報酬ミッションステータスのID</param>
        /// <returns>
        /// 報酬種類別の数
        /// </returns>
        public static Dictionary<PresentType, int> ComputeMissionRewardCounts(IEnumerable<long> missionStatusIds)
        {
            // Status ids missing from MissionStatusCache and missions missing from MissionStorage
            // are skipped. Each remaining mission contributes every item in its
            // MissionRewardInterfaceList.
            var missionRewardInterfaces = missionStatusIds
                .Select(missionStatusId => BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.SafeGetById(missionStatusId))
                .Where(option => option.IsDefined)
                .Select(option => option.Get())
                .Select(missionStatusInfo => BaseStorage<MissionStorage, MissionData>.Instance.GetDataById(missionStatusInfo.missionId))
                .Where(option => option.IsDefined)
                .Select(option => option.Get())
                .SelectMany(missionData => missionData.MissionRewardInterfaceList);

            return ClassifyTreasures(missionRewardInterfaces);
        }

        /// <summary>
        /// イベントの経験カードを引いたときの報酬画面の報酬の数を計算する
        /// </summary>
        /// <param name="missionRewardInfo">ミッションの報酬</param>
        /// <returns>
        /// 報酬種類別の数
        /// </returns>
        public static Dictionary<PresentType, int> ComputeMissionRewardCountsWithoutPresent(MissionRewardInfo missionRewardInfo)
        {
            // Every treasureInfos entry is counted directly, with no cache or storage lookup.
            var missionRewardInterfaces = missionRewardInfo.treasureInfos.Select(info => (IQuantifiableTreasureIconOwner)info);
            return ClassifyTreasures(missionRewardInterfaces);
        }

        /// <summary>
        /// Used when rewards were sent to the present box rather than received, so the result uses
        /// the present-box title and message.
        /// </summary>
        public static void OpenFromEventCode(List<PresentBoxInfo> presentBoxInfos, Scene scene, System.Action onClose)
        {
            var presentBoxInfoInterfaces = presentBoxInfos.Select(info => (IQuantifiableTreasureIconOwner)info);
            var counts = ClassifyTreasures(presentBoxInfoInterfaces);
            OpenAsPresentToBox(counts, scene, onClose);
        }

        private static Dictionary<PresentType, int> ClassifyTreasures(IEnumerable<Belretec.Treasure.IQuantifiableTreasureIconOwner> treasures)
        {
            var result = new Dictionary<PresentType, int>();

            // Every PresentType starts at zero, so the += below never hits a missing key and
            // callers get an entry for every type.
            foreach (PresentType presentType in System.Enum.GetValues(typeof(PresentType)))
            {
                result.Add(presentType, 0);
            }

            var rarityIdPresentTypePairs = new Dictionary<long, PresentType>()
            {
                { 1L, PresentType.CardRank1 },
                { 2L, PresentType.CardRank2 },
                { 3L, PresentType.CardRank3 },
                { 4L, PresentType.CardRank4 },
                { 5L, PresentType.CardRank5 },
            };

            treasures.ToList().ForEach(treasure =>
            {
                // Treasures with no quantity add nothing.
                if (!treasure.Quantity.HasValue)
                {
                    return;
                }

                // A type 3 treasure keeps this CardRank1 value when the card or its rarity is
                // absent from CardStorage. A rarity with no entry in the table makes TryGetValue
                // overwrite type with the enum's default value.
                var type = PresentType.CardRank1;

                switch (treasure.TreasureType)
                {
                    case 3:
                        var cardRarityIdOption = BaseStorage<CardStorage, CardData>.Instance
                            .GetDataById(treasure.TreasureCardId)
                            .Map(card => card.rarityId);

                        if (cardRarityIdOption.IsDefined)
                        {
                            rarityIdPresentTypePairs.TryGetValue(cardRarityIdOption.Get(), out type);
                        }
                        break;

                    case 4:
                        type = PresentType.Tile;
                        break;

                    case 5:
                        type = PresentType.Item;
                        break;

                    case 12:
                        type = PresentType.Ration;
                        break;

                    case 11:
                        type = PresentType.Gold;
                        break;

                    case 10:
                        type = PresentType.Gem;
                        break;

                    default:
                        // Returning from the lambda skips only this treasure; the rest are still
                        // counted.
                        Debug.LogError("undefined treasure type: " + treasure.TreasureType);
                        return;
                }

                // Quantities add up per type: two type 11 treasures of 500 and 300 give Gold 800.
                result[type] += treasure.Quantity.Value;
            });

            return result;
        }

        public static void Open(Dictionary<PresentType, int> counts, string additionalMessage, Scene scene, System.Action onClose = null)
        {
            // The same prefab path is used by OpenAsPresentToBox; only the Init call differs.
            var canvas = CanvasStack.GetInstance(scene).OpenCanvasByFullPath<ReceiptResultUICanvas>("Prefabs/PresentBox/ReceiptResultUI");
            canvas.Init(counts, additionalMessage, onClose);
            canvas.Show();
        }

        private static void OpenAsPresentToBox(Dictionary<PresentType, int> counts, Scene scene, System.Action onClose = null)
        {
            var canvas = CanvasStack.GetInstance(scene).OpenCanvasByFullPath<ReceiptResultUICanvas>("Prefabs/PresentBox/ReceiptResultUI");
            canvas.InitAsPresentToBox(counts, onClose);
            canvas.Show();
        }

        public void Init(Dictionary<PresentType, int> counts, string additionalMessage, System.Action onClose)
        {
            root.InitAsReceipt(counts, additionalMessage, onClose);
        }

        public void InitAsPresentToBox(Dictionary<PresentType, int> counts, System.Action onClose)
        {
            root.InitAsPresentToBox(counts, onClose);
        }

        /// <summary>
        /// A back action goes through root.Close, so the caller's onClose is handled the same way
        /// as with the window's close button.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            root.Close();
            return false;
        }
    }
}
