/*
 * Singleton that lays out one TypeButton per gacha category and switches the content area between
 * categories. Init shows buttons only for categories with available gacha and resolves the
 * requested category ID to a list index, falling back to 0. It then calls ChangeType. ChangeType
 * runs a coroutine that updates every button, asks contentBuilder to build the family, waits until
 * IsBuilding clears, and then invokes the callback. Choosing the tab that is already current only
 * refreshes the content.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Home;
using Belretec.Summon.UI.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Parts
{
    public class TypeButtonManager : HomeSingletonMonoBehaviour<TypeButtonManager>, IAutoCreate
    {
        [SerializeField] GameObject buttonPrefab;
        ChildStorageKeeper<TypeButton> buttons;
        [SerializeField] private SummonContentBuilder contentBuilder;

        GachaEntranceModel entranceModel;

        public int CurrentTypeId { get; protected set; }

        TypeButton CurrentTypeButton { get { return buttons.GetItemByIndex(CurrentTypeId); } }

        void Awake()
        {
            // Without a prefab the pool is not created, and the warning is the only signal.
            if (buttonPrefab == null)
            {
                Debug.LogWarning("missing TypeButtonPrefab");
                return;
            }
            buttons = new ChildStorageKeeper<TypeButton>(
                buttonPrefab: buttonPrefab,
                parent: transform);
        }

        public void Init(GachaEntranceModel entranceModel, long gachaCategoryId, Action onInitialized = null)
        {
            this.entranceModel = entranceModel;
            var categoryList = entranceModel.categoryList;

            // パネル上部に並ぶ、切り替えボタンの設定
            for (var i = 0; i < categoryList.Count; i++)
            {
                // The button index equals the category index, so a hidden category still occupies
                // its slot.
                var button = buttons.Storage.GetItemByIndex(i);
                var categoryModel = categoryList[i];
                if (categoryModel.HasAvailableGacha())
                {
                    button.gameObject.SetActive(true);
                    // The index given here is what TypeButtonResponder later passes back to
                    // ChangeType.
                    button.Init(i, categoryModel);
                }
                else
                {
                    button.gameObject.SetActive(false);
                }
            }

            // 指定されたカテゴリIDが存在しなかったり、ガチャが無いカテゴリであった場合、通常ガチャを選択状態にする
            var index = entranceModel.categoryList.FindIndex(categoryModel => categoryModel.gachaCategoryId == gachaCategoryId);
            // A missing ID gives FindIndex -1, which becomes 0; a match at 3 with no available
            // gacha also becomes 0.
            index = (index < 0 || !entranceModel.categoryList[index].HasAvailableGacha()) ? 0 : index;

            // Sets CurrentTypeId to a value different from index (index 0 gives 1, any other gives
            // 0), so ChangeTypeAsync skips its same-tab shortcut and builds the content. For index
            // 2, CurrentTypeId becomes 0.
            CurrentTypeId = (index != 0) ? 0 : 1;
            ChangeType(index, onInitialized);
        }

        /// <summary>非同期的にガチャパネルの種類を変更する。</summary>
        public void ChangeType(int id, Action onChanged = null)
        {
            StartCoroutine(ChangeTypeAsync(id, onChanged));
        }

        /// <summary>カテゴリを指定して、初期化を再実行する。</summary>
        public void ReInit(long gachaCategoryId, Action onChanged = null)
        {
            // Reuses the model from the last Init, so Init must have run before this.
            Init(entranceModel, gachaCategoryId, onChanged);
        }


        /// <summary>
        /// 非同期的にガチャパネルの種類を変更する。
        /// コンテンツの準備から作成、初期化までを非同期に行う。
        /// 別のガチャカテゴリが選択された際は、コンテンツを作り直す処理を行う。
        /// </summary>
        IEnumerator ChangeTypeAsync(int id, Action onChanged = null)
        {
            // 選択しているボタンと同じボタンが押された場合は、サマリーとガチャの詳細を更新する
            if (CurrentTypeId == id)
            {
                // For the current tab, the content is refreshed and the callback runs at once
                // without rebuilding.
                contentBuilder.Refresh(entranceModel);
                onChanged.SafeCall();
                yield break;
            }

            // ボタンの状態の更新
            CurrentTypeId = id;
            // Every pooled button is told the new selection, including inactive ones.
            buttons.Storage.storage.ForEach(button => button.ChangeType(CurrentTypeId));

            // コンテンツの構築
            contentBuilder.Build(entranceModel, entranceModel.categoryList[CurrentTypeId].gachaFamilyId);
            // Polls once per frame; if Build took the refresh path or found no family, IsBuilding
            // is already false and no wait occurs.
            while (contentBuilder.IsBuilding)
            {
                yield return null;
            }

            onChanged.SafeCall();
        }

        public void Refresh()
        {
            // For the current family this goes through Build's refresh path instead of reloading
            // the prefab.
            contentBuilder.Build(entranceModel, entranceModel.categoryList[CurrentTypeId].gachaFamilyId);
        }
    }
}
