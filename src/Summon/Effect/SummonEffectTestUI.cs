/*
 * Debug menu that fakes gacha draws. Each Draw button picks a gacha model from a fresh
 * GachaEntranceModel and sets it on SummonEntranceChildRoot. It then builds a
 * DrawGachaResponseInfo whose rewards come from per-slot rarity fields and item toggles. The fake
 * result, with an encyclopedia list taken from the cache or left empty, goes in as the argument of
 * a scene swap, and the loading screen closes one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.UI.Entrance;
using Belretec.Summon.UI.Models;
using Belretec.Common.Cache;

namespace Belretec.Summon.Effect
{
    public class SummonEffectTestUI : MonoBehaviour
    {
        public GameObject menuRoot;
        public InputField omen;
        public Toggle ignoreEncyclopedia;
        
        public List<InputField> rarities;
        public List<Toggle> isItems;

        public void SwitchMenuUI()
        {
            menuRoot.SetActive(!menuRoot.activeInHierarchy);
        }

        private void Draw(int count, long gachaId)
        {
            DrawGachaResponseInfo drawGachaResponseInfo = GetDrawGachaResponseInfo(count);
            List<long> encyclopedia = GetEncyclopedia();
            SummonResult summonResult = new SummonResult(1L, gachaId, drawGachaResponseInfo, encyclopedia);
            // The SummonResult becomes the next scene's argument. After the swap, the loading
            // screen closes following a one-second scaled-time wait.
            SceneTransitionManager.Instance.TwinSwapScene(
                NowLoadingFadeScreen.OpenNowLoadingScreen(false),
                summonResult,
                () => { StartCoroutine(RestartSummonEntrance()); }
                );
        }


        private IEnumerator RestartSummonEntrance()
        {
            yield return new WaitForSeconds(1.0f);
            SceneTransitionManager.Instance.CompleteAndCloseLoading();

        }

        private DrawGachaResponseInfo GetDrawGachaResponseInfo(int count)
        {
            var result = new DrawGachaResponseInfo(new GachaTreasureInfo(), new List<GachaStatusInfo>(), GetUserStatusInfo());
            result.rewardInfo.treasureInfos = new List<RewardTreasureInfo>();
            // Slot i reads rarities[i] and isItems[i], so both lists need at least count entries.
            // DrawEleven needs 11.
            for (int i = 0; i < count; i ++)
            {
                result.rewardInfo.treasureInfos.Add(GetReward(i));
			}
            return result;
        }

        private UserStatusInfo GetUserStatusInfo()
        {
            return new UserStatusInfo();
        }

        private RewardTreasureInfo GetReward(int id)
        {
            var rewardInfo = new RewardTreasureInfo(null, false, null, null);
            // An item toggle takes precedence over the rarity field for that slot.
            if(isItems[id].isOn)
            {
                rewardInfo.reward = new TreasureInfo(5, 0, 1, null, null, new TreasureItemInfo(102));
                return rewardInfo;
            }
            int rarity = -1;
            // Unparseable or out-of-range text falls back to rarity 1. For example, "4" gives card
            // id 6014, while "9" or "x" give 6011.
            if (!int.TryParse(rarities[id].text, out rarity))
            {
                rarity = 1;
            }
            if (rarity <= 0 || rarity > 5)
            {
                rarity = 1;
            }
            long cardId = 6010 + rarity;
            rewardInfo.reward = new TreasureInfo(3,0,1, new TreasureCardInfo(cardId, 12,34), null, null);
            // Owned-card ids are 10000 plus the slot index, so slot 3 gets 10003 and each slot's
            // id is distinct.
            rewardInfo.ownedCardInfo = new OwnedCardInfo(10000 + id, cardId, 0, 0, false, 0);
            return rewardInfo;
        }

        private List<long> GetEncyclopedia()
        {
            // With the toggle on, the list is empty, so no card counts as known before the draw.
            if(ignoreEncyclopedia.isOn)
            {
                return new List<long>();
            }

            var encyclopedia = BaseCache<EncyclopediaCache, Belretec.Network.API.Models.Responses.EncyclopediaResponseInfo>.Instance.SafeGet();
            if (encyclopedia.IsEmpty)
            {
                Debug.LogWarning("cannot get Encyclopedia cache");
                return new List<long>();
            }
            // The cached ids are copied into a new list, so the result is a separate list from the
            // cache's.
            return new List<long>(encyclopedia.Get().cardIds);
        }

        private int GetOverrideOmen()
        {
            int _omen = 0;
            // Empty or non-numeric text yields 0.
            if (!int.TryParse(omen.text, out _omen))
            {
                return 0;
            }
            return _omen;
        }

        public void CopyAll()
        {
            // Slot 0 is the template, and every later slot receives its text and toggle. This
            // requires isItems to be at least as long as rarities.
            var text = rarities[0].text;
            var toggle = isItems[0].isOn;
            for (int i = 1; i < rarities.Count; i++)
            {
                rarities[i].text = text;
                isItems[i].isOn = toggle;
            }
        }

        public void DrawOne()
        {
            var entranceModel = new GachaEntranceModel();
            // These indices assume the default model has these categories and gachas. The gacha id
            // passed to Draw is fixed for each button.
            var gacha = entranceModel.categoryList[0].summaryModel.gachaModels[0];
            SummonEntranceChildRoot.SetGachaModel(gacha);
            Draw(1, 101);
        }

        public void DrawTen()
        {
            var entranceModel = new GachaEntranceModel();
            var gacha = entranceModel.categoryList[0].summaryModel.gachaModels[1];

            SummonEntranceChildRoot.SetGachaModel(gacha);
            Draw(10, 212);
        }

        public void DrawEleven()
        {
            var entranceModel = new GachaEntranceModel();
            var gacha = entranceModel.categoryList[1].summaryModel.gachaModels[1];

            SummonEntranceChildRoot.SetGachaModel(gacha);
            Draw(11, 211);
        }

    }
}
