/*
 * Tab button for one gacha category. It loads its on and off sprites asynchronously and shows a
 * "!" badge when the family is flagged for attention and not yet read. ChangeType marks the tab
 * selected when the ID matches its own. Selecting it swaps in the on sprite, disables the button,
 * removes the badge and saves the family as read in local SQLite storage. Each sprite load
 * reapplies the state when it finishes, so the right image appears whichever arrives first.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Summon.UI.Models;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Parts
{
    public class TypeButton : MonoBehaviour
    {
        const string AttentionText = "!";

        [SerializeField] TypeButtonResponder button;
        [SerializeField] Image buttonImage;
        [SerializeField] BadgeBuilder badgePrefab;
        [SerializeField] RectTransform badgeParent;
        /// <summary>
        /// Null when no badge was created; once the badge is destroyed it compares as null.
        /// </summary>
        BadgeBuilder badgeBuilder;

        public int Id { get; protected set; }
        bool isOn;
        Sprite buttonOnSprite;
        Sprite buttonOffSprite;
        /// <summary>
        /// Kept so the read flag can be saved for this family when the tab is selected.
        /// </summary>
        long gachaFamilyId;

        public void Init(int id, GachaCategoryModel categoryModel)
        {
            Id = id;
            LoadSprite(
                isOnSprite: true,
                path: categoryModel.typeButtonOnImagePath);
            LoadSprite(
                isOnSprite: false,
                path: categoryModel.typeButtonOffImagePath);
            button.Init(Id);
            // The off sprite may still be null here and is filled in when its load completes.
            buttonImage.sprite = buttonOffSprite;

            // お知らせバッジの設定
            gachaFamilyId = categoryModel.gachaFamilyId;
            CreateBadge(categoryModel.gachaFamilyId);
        }

        private void LoadSprite(bool isOnSprite, string path)
        {
            this.StartCoroutine(
                AssetDownloadManager.Instance.LoadAsync<Sprite>(
                path: path,
                onLoad: (spriteOption) =>
                {
                    // Runs only when the load produced a sprite; a failed load leaves the field
                    // unchanged.
                    spriteOption.Foreach(sprite =>
                    {
                        if (isOnSprite)
                        {
                            buttonOnSprite = sprite;
                        }
                        else
                        {
                            buttonOffSprite = sprite;
                        }
                        // Reapplying the state lets a sprite that arrives after ChangeType still
                        // be shown.
                        ChangeState();
                    });
                }));
        }

        void CreateBadge(long gachaFamilyId)
        {
            var gachaFamilyOption = GachaFamilyStorage.Instance.GetDataById(gachaFamilyId);
            // A family missing from storage counts as not flagged, so no badge is made.
            var isAttention = gachaFamilyOption
                .Map(gachaFamily => gachaFamily.attention)
                .GetOrElse(false);
            if (!isAttention)
            {
                return;
            }

            // 開封済みのものであれば、バッジを表示しない
            var readGachaOption = AlreadyReadGachaSqlite.Instance.GetDataById(gachaFamilyId);
            // A family with no read record counts as unread.
            var isAlreadyRead = readGachaOption
                .Map(readGacha => readGacha.isAlreadyRead)
                .GetOrElse(false);
            if (isAlreadyRead)
            {
                return;
            }

            badgeBuilder = Instantiate(badgePrefab);
            badgeBuilder.transform.SetParent(badgeParent, false);
            badgeBuilder.SetString(AttentionText);
        }

        public void ReleaseResources()
        {
            // Clears only the cached references; the Image keeps whatever sprite it currently
            // shows.
            buttonOnSprite = null;
            buttonOffSprite = null;
        }

        public void ChangeType(int typeId)
        {
            isOn = typeId == Id;
            ChangeState();
        }

        private void ChangeState()
        {
            if (isOn)
            {
                buttonImage.sprite = buttonOnSprite;
                // The selected tab is shown in its disabled state.
                button.SetDisabledState();
                HideAttentionAndSaveReadGacha();
            }
            else
            {
                buttonImage.sprite = buttonOffSprite;
                button.SetEnabledState();
            }
            // Resizes the image to the current sprite, since the on and off images may differ in
            // size.
            buttonImage.SetNativeSize();
        }

        private void HideAttentionAndSaveReadGacha()
        {
            // Later calls return here once the badge has been destroyed, because Unity reports a
            // destroyed object as null.
            if (badgeBuilder == null)
            {
                return;
            }
            Destroy(badgeBuilder.gameObject);

            AlreadyReadGachaSqlite.Instance.Save(new AlreadyReadGachaData(gachaFamilyId, true));
        }
    }
}
