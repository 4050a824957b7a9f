/*
 * Shows an owned card's lock tab and toggles the lock through the scene's CardDetailRoot.
 * Visibility and the nullable locked value together decide whether the object is active, whether
 * the locked image shows and which tab sprite is used. A click plays a sound and sends the
 * opposite lock value. The local state flips only when the callback reports success, and a second
 * request is refused while one is pending.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input.Single;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailLockTab : MonoBehaviour
    {
        [SerializeField] private SingleTouchEventTrigger singleTouchEventTrigger = null;
        [SerializeField] private Image lockedImage = null;
        [SerializeField] private Image lockTabImage = null;
        [SerializeField] private Sprite lockOnTabSprite = null; // ロックが無効になっているときのタブ
        [SerializeField] private Sprite lockOffTabSprite = null; // ロックが有効になっている時のタブ

        private bool initialized = false;
        private bool visible = false;
        private long ownedCardId;
        /// <summary>
        /// Null until an owned card is given, which keeps the tab hidden.
        /// </summary>
        private bool? locked;

        /// <summary>
        /// True while a SetLock request is pending, so rapid clicks cannot send overlapping
        /// requests.
        /// </summary>
        private bool callingLock = false;

        /// <summary>
        /// Runs only once. With an empty option, locked stays null and no click listener is added,
        /// so the tab stays hidden.
        /// </summary>
        public void Init(Option<OwnedCardInfo> ownedCardOption)
        {
            if (this.initialized)
            {
                return;
            }
            this.initialized = true;

            this.SetVisible(true);

            ownedCardOption.Foreach(ownedCardInfo =>
            {
                this.ownedCardId = ownedCardInfo.id;
                this.locked = ownedCardInfo.locked;
                this.UpdateLock();

                this.singleTouchEventTrigger.PointerClick.AddListener((eventData) =>
                {
                    this.OnClick();
                });
            });
        }

        public void SetVisible(bool visible)
        {
            this.visible = visible;
            this.UpdateLock();
        }

        /// <summary>
        /// Hidden when not visible or when the lock state is unknown; otherwise the locked image
        /// mirrors the lock state and the tab sprite is swapped.
        /// </summary>
        private void UpdateLock()
        {
            if (!this.visible)
            {
                this.gameObject.SetActive(false);
                this.lockedImage.enabled = false;
                return;
            }

            if (!this.locked.HasValue)
            {
                this.gameObject.SetActive(false);
                this.lockedImage.enabled = false;
                return;
            }

            this.gameObject.SetActive(true);
            this.lockedImage.enabled = this.locked.Value;

            // タブで切り替え
            this.lockTabImage.sprite = !this.locked.Value ? this.lockOnTabSprite : this.lockOffTabSprite;
        }

        private void OnClick()
        {
            if (!locked.HasValue)
            {
                return;
            }
            if (callingLock)
            {
                return;
            }

            callingLock = true;

            // The sound follows the current state: a locked card plays the unlock sound, because
            // the click is about to unlock it.
            ISoundPlayable soundPlayable = locked.Value ? SoundConst.UnlockSEPath : SoundConst.LockSEPath;
            soundPlayable.Play();

            // ロック解除リクエスト
            CardDetailRoot.GetInstance(this.gameObject.scene).SetLock(ownedCardId, !locked.Value, (success) =>
            {
                // The state flips only on success. Example: locked true, click, SetLock(id, false)
                // is sent; on success locked becomes false and the locked image hides; on failure
                // it stays true.
                locked = success ? !locked.Value : locked.Value;
                callingLock = false;

                this.UpdateLock();
            });
        }
    }
}
