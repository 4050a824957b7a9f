/*
 * Drives one selectable area marker on a quest map. It is set up from layout templates, built
 * through the animation block that Init returns, and then switched between open, closed, new and
 * cleared looks. Init stores the StageArea and then runs four steps as one parallel collection:
 * icon creation, tap wiring, card thumbnail loading and a state step. If the area still needs an
 * opening or clear effect, the state step parks the animator on a waiting trigger. ShowNewOpen and
 * ShowClearEffect later play that effect, clear the area's flag and save the stored record as
 * notified. closeMode and cardId are read while Init's animation runs, so set them before
 * executing it.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.Input.Single;
using Belretec.Constants;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;
using SystemObject = System.Object;

namespace Belretec.Quest
{
    public class StageAreaSymbol : EventResponder
	{
        [SerializeField]
        private Text title;
        [SerializeField]
        private Image linkLine;
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Image clearImage;
        [SerializeField]
        private Image flagImage;
        [SerializeField]
        private GameObject newImageObject;
        [SerializeField]
        private Image areaClothImage;

        [SerializeField]
        private AnimatorHelper animator;

        [SerializeField]
        private GameObject secretIconPrefab;
        [SerializeField]
        private StageAreaFaceIcon faceIconPrefab;

        [SerializeField]
        private Image islandShadowImage;
        [SerializeField]
        private Image clearAreaLightImage;

        [SerializeField]
        private RectTransform faceIconParent;
        [SerializeField]
        private Image lockIcon;
        [SerializeField]
        private RectTransform secretIconParent;
        [SerializeField]
        private RectTransform turnTimeParent;
        [SerializeField]
        private Text turnTime;
        [SerializeField]
        private RectTransform decorationParent;

        protected IStageStateOwner stateOwner;

        /// <summary>
        /// The area being displayed. ShowNewOpen and ShowClearEffect clear its isNeedOpenEffect and
        /// isNeedClearEffect flags after their effects finish.
        /// </summary>
        protected StageArea stageArea;
        /// <summary>
        /// LoadSymbolIcons looks this up in CardStorage to find the thumbnail for the face icon, so
        /// set it with SetCardId before Init's animation runs.
        /// </summary>
        protected long cardId;
        /// <summary>
        /// In StageName mode a closed area gets the secret look. Any other mode greys the whole
        /// marker and shows the lock instead (see SetOpened). The mode also decides whether
        /// LoadSymbolIcons skips closed areas.
        /// </summary>
        protected StageAreaCloseMode closeMode;

        protected StageAreaFaceIcon faceIcon;
        protected GameObject secretIcon;

        /// <summary>
        /// The two Wait triggers hold the pose that Init sets before an effect. The other two play
        /// the effects in NewOpenAnim and ClearEffectAnim.
        /// </summary>
        private static readonly string WaitForNewOpeningTrigger = "WaitForNewOpening";
        private static readonly string NewOpenTrigger = "NewOpen";
        private static readonly string WaitForClearEffectTrigger = "WaitForClearEffect";
        private static readonly string ShowClearEffectTrigger = "ShowClearEffect";

        /// <summary>
        /// Path tint while open; a closed path is plain white.
        /// </summary>
        private static readonly Color OpenPathColor = new Color32(255, 206, 5, 255);
        /// <summary>
        /// Shown in place of the real area name while the area is hidden.
        /// </summary>
        private static readonly string HiddenStageAreaName = "？？？";
        private static readonly Color CloseClothColor = Color.gray;
        private static readonly Color OpenClothColor = Color.white;
        /// <summary>
        /// Init fills {0} with area.turnTime, or with 99 when turnTime has no value.
        /// </summary>
        private static readonly string TurnTimeFormat = "{0}秒";
        /// <summary>
        /// InitTurnTime moves the turn-time block to this local offset when no template is given.
        /// </summary>
        private static readonly Vector3 LocalInvisiblePosition = Vector3.one * 4096F;

        /// <summary>
        /// OnPointerClick forwards a tap only when isEnabled and isOpened are both true.
        /// </summary>
        protected bool isEnabled;
        protected bool isOpened;

        protected Vector2 zoomTargetPos;
        /// <summary>
        /// Init sets these when the area still needs its opening or clear effect. ShowNewOpen and
        /// ShowClearEffect return an empty animation unless the matching flag is set.
        /// </summary>
        protected bool isWaitingForOpening;
        protected bool isWaitingForClearEffect;

        public StageArea StageArea { get { return stageArea; } }
        public bool IsEnabled { get { return isEnabled; } }
        public bool IsOpened { get { return isOpened; } }
        public Vector2 ZoomTargetPos { get { return zoomTargetPos; } }
        public bool IsWaitingForOpening { get { return isWaitingForOpening; } }
        public bool IsWaitingForClearEffect { get { return isWaitingForClearEffect; } }

        /// <summary>
        /// Returns an animation that, when executed, creates one secret icon and one face icon
        /// under their parents. Passing false to SetParent keeps each prefab's local layout.
        /// </summary>
        protected AnimationBlockLibrary.AnimationBlock AssignIcons()
        {
            AnimationBlockLibrary.SingleAnimation anim = new AnimationBlockLibrary.SingleAnimation(() =>{
                    secretIcon = Instantiate(secretIconPrefab);
                    secretIcon.transform.SetParent(secretIconParent, false);

                    faceIcon = Instantiate(faceIconPrefab);
                    faceIcon.transform.SetParent(faceIconParent, false);
                }
            );
            return anim;
        }

        public void SetStageAreaCloseMode(StageAreaCloseMode closeMode)
        {
            this.closeMode = closeMode;
        }

        public void SetCardId(long cardId)
        {
            this.cardId = cardId;
        }

        /// <summary>
        /// Adds a copy of the decoration under decorationParent. Null is ignored, and each call
        /// adds another copy.
        /// </summary>
        public void InstantiateIconDecoration(GameObject original)
        {
            if (original == null) return;

            var go = Instantiate(original);
            go.transform.SetParent(decorationParent, false);
        }

        public void InitAreaCloth(Sprite sprite)
        {
            areaClothImage.sprite = sprite;
        }

        /// <summary>
        /// Copies position, size, scale, rotation and sprite from a layout template onto this
        /// marker's own line; the template itself is only read. A null template hides the line.
        /// </summary>
        public void InitLinkLine(Image linkLine)
        {
            if (linkLine != null)
            {
                this.linkLine.rectTransform.localPosition = linkLine.rectTransform.localPosition;
                this.linkLine.rectTransform.sizeDelta = linkLine.rectTransform.sizeDelta;
                this.linkLine.rectTransform.localScale = linkLine.rectTransform.localScale;
                this.linkLine.rectTransform.localEulerAngles = linkLine.rectTransform.localEulerAngles;

                this.linkLine.sprite = linkLine.sprite;
                this.linkLine.gameObject.SetActive(true);
            }
            else
            {
                this.linkLine.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the same copy-from-template pattern as InitLinkLine. Activating the object here
        /// only makes the shadow available; SetShadow then shows or hides it through enabled.
        /// </summary>
        public void InitIslandShadow(Image islandShadowImage)
        {
            if (islandShadowImage != null)
            {
                this.islandShadowImage.rectTransform.localPosition = islandShadowImage.rectTransform.localPosition;
                this.islandShadowImage.rectTransform.sizeDelta = islandShadowImage.rectTransform.sizeDelta;
                this.islandShadowImage.rectTransform.localScale = islandShadowImage.rectTransform.localScale;
                this.islandShadowImage.rectTransform.localEulerAngles = islandShadowImage.rectTransform.localEulerAngles;

                this.islandShadowImage.sprite = islandShadowImage.sprite;
                this.islandShadowImage.gameObject.SetActive(true);
            }
            else
            {
                this.islandShadowImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A null sprite keeps the sprite the prefab already has.
        /// </summary>
        public void InitClearAreaLight(Sprite clearAreaLightSprite)
        {
            if (clearAreaLightSprite != null)
            {
                clearAreaLightImage.sprite = clearAreaLightSprite;
            }
        }

        public void SetZoomTarget(int zoomTargetX, int zoomTargetY)
        {
            zoomTargetPos = new Vector2(zoomTargetX, zoomTargetY);
        }

        /// <summary>
        /// SetTurnTime controls activation separately, so moving the block to
        /// LocalInvisiblePosition keeps it out of view even when SetTurnTime activates it.
        /// </summary>
        public void InitTurnTime(RectTransform turnTimeTransform)
        {
            if (turnTimeTransform != null)
            {
                turnTimeParent.localPosition = turnTimeTransform.localPosition;
            }
            else
            {
                turnTimeParent.localPosition = LocalInvisiblePosition;
            }
        }

        #region 内部イベント
        #region ポインタイベント
        /// <summary>
        /// Starts as the empty event so the field is never null before Init.
        /// </summary>
        protected event Action<StageArea> tapAction = GlobalEvent<StageArea>.EmptyEvent;
        #endregion
        #endregion

        /// <summary>
        /// The confirm sound plays on every click, even on disabled or closed markers; only the tap
        /// callback is gated.
        /// </summary>
        protected override void OnPointerClick(PointerEventData eventData)
        {
            SoundConst.OKSEPath.Play();
            if (IsEnabled && IsOpened)
            {
                tapAction(stageArea);
            }
        }

        /// <summary>
        /// Returns an unexecuted parallel collection; until the caller executes it, only the owner
        /// and area are stored and the marker is disabled. Clicks are ignored until the state step
        /// applies area.isEnabled.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock Init(IStageStateOwner stateOwner, StageArea area, Action<StageArea> onTap)
        {
            this.stateOwner = stateOwner;
            stageArea = area;

            SetEnabled(isEnabled: false);

            AnimationBlockLibrary.ParallelAnimationCollection anim = new AnimationBlockLibrary.ParallelAnimationCollection();

            // The callback form makes the collection wait until AssignIcons' block reports
            // completion.
            anim.Add((callback) =>
            {
                AssignIcons().Execute(callback);
            });

            anim.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                SetTapAction(onTap);
            }));

            anim.Add(new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                LoadSymbolIcons().Execute(callback);
            }));

            // Applies the enabled flag, then the opened and clear looks. A pending effect forces
            // the not-yet state and parks the animator on its waiting trigger. Executing with null
            // means nothing waits for that trigger animation.
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                SetEnabled(area.isEnabled);

                if (area.isNeedOpenEffect)
                {
                    isWaitingForOpening = true;
                    SetOpened(false);

                    animator.PlayAnimationWithTrigger(WaitForNewOpeningTrigger).Execute(null);
                }
                else
                {
                    SetOpened(isOpened: area.isOpened);
                }

                if (area.isNeedClearEffect)
                {
                    isWaitingForClearEffect = true;
                    SetClear(false);

                    animator.PlayAnimationWithTrigger(WaitForClearEffectTrigger).Execute(null);
                }
                else
                {
                    SetClear(isClear: area.isClear);
                }

                turnTime.text = TurnTimeFormat.Fmt(area.turnTime.GetOrElse(99));
            }));

            return anim;
        }

        /// <summary>
        /// In StageName mode the open flag drives the full secret look. In any other mode the
        /// marker always takes the open look (name, path, face icons), and a closed area is tinted
        /// grey with a white lock on top.
        /// </summary>
        protected virtual void SetOpened(bool isOpened)
        {
            this.isOpened = isOpened;
            if (closeMode == StageAreaCloseMode.StageName)
            {
                SetOpenedBySecret(isOpened);
            }
            else
            {
                // This undoes an earlier grey tint: any Image whose colour is exactly Color.gray
                // becomes white. GetComponentsInChildren skips inactive objects by default, so
                // images on hidden children are not touched.
                if (isOpened)
                {
                    foreach (var img in GetComponentsInChildren<Image>().Concat(GetComponents<Image>()))
                    {
                        if (img.color == Color.gray) img.color = Color.white;
                    }
                }

                // This must run before the greying below, because the closed branch overrides what
                // it sets: the lock SetSecret disables and the cloth and path colours.
                SetOpenedBySecret(true);

                if (!isOpened)
                {
                    var images = GetComponentsInChildren<Image>().Concat(GetComponents<Image>());
                    foreach(var img in images)
                    {
                        img.color = Color.gray;
                    }

                    // Re-enabled because SetOpenedBySecret(true) turned it off, and set back to
                    // white because the loop greyed it.
                    lockIcon.enabled = true;
                    lockIcon.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Applies one open or closed value to cloth, name, path, secret icons, shadow, new badge
        /// and turn time. The badge and turn time also require stageArea.isOpened.
        /// </summary>
        private void SetOpenedBySecret(bool isOpened)
        {
            SetCloth(isOpen: isOpened);
            SetStageName(isOpen: isOpened);
            SetPath(isOpen: isOpened);
            SetSecret(isOpen: isOpened);
            SetShadow(isOpen: isOpened);
            SetNew(isOpened);
            SetTurnTime(isOpened);
        }

        /// <summary>
        /// Plays only after Init has parked the marker in the waiting state. The path is tinted
        /// open before the animation starts. When the animation ends, the marker takes the open
        /// look, isNeedOpenEffect is cleared, any stored record is saved with isNotified set, and
        /// the callback runs.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock ShowNewOpen()
        {
            if (!isWaitingForOpening) return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;

            return new AnimationBlockLibrary.SingleAnimation((callback)=> 
            {
                SetPath(isOpen: true);

                NewOpenAnim().Execute(() =>
                {
                    SetOpened(isOpened: true);
                    stageArea.isNeedOpenEffect = false;

                    var newOpenStorageData = NewOpenQuestAreaStorage.Instance.GetDataById(stageArea.data.id);
                    if (newOpenStorageData.IsDefined)
                    {
                        var data = newOpenStorageData.Get();
                        data.isNotified = true;
                        NewOpenQuestAreaStorage.Instance.Save(data);
                    }

                    callback.SafeCall();
                });
            });
        }

        /// <summary>
        /// Overridable hook for the opening effect; the default plays the NewOpen trigger.
        /// </summary>
        protected virtual AnimationBlockLibrary.AnimationBlock NewOpenAnim()
        {
            return animator.PlayAnimationWithTrigger(NewOpenTrigger);
        }

        /// <summary>
        /// Visible only when the argument and the area's own opened and clear flags are all true,
        /// so ShowClearEffect shows the badge only if stageArea.isClear is already true.
        /// </summary>
        protected virtual void SetClear(bool isClear)
        {
            var flag = (isClear && stageArea.isOpened && stageArea.isClear);
            clearImage.enabled = flag;
            flagImage.enabled = flag;
        }

        /// <summary>
        /// Example: SetNew(true) on an area whose isNew is false keeps the badge hidden.
        /// </summary>
        protected void SetNew(bool isOpened)
        {
            newImageObject.SetActive(isOpened && stageArea.isNew && stageArea.isOpened);
        }

        /// <summary>
        /// Even when called with true, for example from RevealName, the turn time stays hidden
        /// while stageArea.isOpened is false.
        /// </summary>
        protected void SetTurnTime(bool isOpened)
        {
            turnTimeParent.gameObject.SetActive(isOpened && stageArea.isOpened);
        }

        /// <summary>
        /// Follows the same pattern as ShowNewOpen, but for the clear effect. After the animation,
        /// SetClear(true) shows the badge only if the area is both opened and clear.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock ShowClearEffect()
        {
            if (!isWaitingForClearEffect) return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;

            return new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                ClearEffectAnim().Execute(() =>
                {
                    SetClear(isClear: true);
                    stageArea.isNeedClearEffect = false;

                    var clearEffectStorageData = ClearQuestAreaEffectStorage.Instance.GetDataById(stageArea.data.id);
                    if (clearEffectStorageData.IsDefined)
                    {
                        var data = clearEffectStorageData.Get();
                        data.isNotified = true;
                        ClearQuestAreaEffectStorage.Instance.Save(data);
                    }

                    callback.SafeCall();
                });
            });
        }

        protected virtual AnimationBlockLibrary.AnimationBlock ClearEffectAnim()
        {
            return animator.PlayAnimationWithTrigger(ShowClearEffectTrigger);
        }

        public void SetEnabled(bool isEnabled)
        {
            this.isEnabled = isEnabled;
        }

        /// <summary>
        /// A null action becomes the empty event, so OnPointerClick can invoke tapAction without a
        /// null check.
        /// </summary>
        private void SetTapAction(Action<StageArea> action)
        {
            tapAction = action ?? GlobalEvent<StageArea>.EmptyEvent;
        }

		/// <summary>
		/// Loading is skipped for a closed area in StageName mode, where SetSecret hides the face
		/// icons. Otherwise one coroutine is added if CardStorage holds a card for cardId; with no
		/// such card the collection is empty.
		/// </summary>
		private AnimationBlockLibrary.AnimationBlock LoadSymbolIcons()
		{
			if (!stageArea.isOpened && closeMode == StageAreaCloseMode.StageName) return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;

			var anim = new AnimationBlockLibrary.ParallelAnimationCollection();

			CardStorage.Instance.GetDataById(cardId).Foreach((card)=>{
				anim.Add(this.CoroutineAnimation(LoadIconImage(faceIcon, card)));
			});

			return anim;
		}

		/// <summary>
		/// Waits one frame first. If faceIcon was still null when LoadSymbolIcons built this
		/// coroutine, the field is read again here. The sprite is set only if the load yields one;
		/// otherwise the icon keeps its current sprite.
		/// </summary>
		private System.Collections.IEnumerator LoadIconImage(StageAreaFaceIcon icon, CardData card)
		{
			yield return null;
			if (icon == null) icon = faceIcon;

			yield return StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<Sprite>(card.CardHeroThumbnailImagePath, (Option<Sprite> spriteOpt) =>
            {
				spriteOpt.Foreach((sprite) =>
                {
					icon.SetIcon(sprite);
				});
			}));
		}

        /// <summary>
        /// Does nothing without a linkLine. Open uses OpenPathColor; closed is plain white.
        /// </summary>
        public void SetPath(bool isOpen)
        {
            if (linkLine != null)
            {
                linkLine.color = isOpen ? OpenPathColor : Color.white;
            }
        }

        /// <summary>
        /// A closed cloth is exactly Color.gray. FadeCloth fades from that grey, and SetOpened's
        /// restore loop turns it back to white.
        /// </summary>
        public void SetCloth(bool isOpen)
        {
            if (areaClothImage != null)
            {
                areaClothImage.color = isOpen ? OpenClothColor : CloseClothColor;
            }
        }

        public void SetStageName(bool isOpen)
        {
            title.text = isOpen ? stageArea.data.name : HiddenStageAreaName;
        }

        /// <summary>
        /// Closed shows the secret icon and lock and hides the face icons; open does the reverse.
        /// </summary>
        public void SetSecret(bool isOpen)
        {
            secretIconParent.gameObject.SetActive(!isOpen);
            lockIcon.enabled = !isOpen;
            faceIconParent.gameObject.SetActive(isOpen);
        }

        /// <summary>
        /// The island shadow is drawn only while the area is closed.
        /// </summary>
        public void SetShadow(bool isOpen)
        {
            islandShadowImage.enabled = !isOpen;
        }

        /// <summary>
        /// Shows the face icons without changing any other open or closed state.
        /// </summary>
        public void SetBossIconActive()
        {
            faceIconParent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the real name and face icons and hides the secret icon and lock. Cloth, path and
        /// shadow are not touched, and the turn time still depends on stageArea.isOpened.
        /// </summary>
        public void RevealName()
        {
            SetStageName(true);
            SetSecret(true);
            SetTurnTime(true);
        }

        public void FadeCloth()
        {
            StartCoroutine(FadeClothCR());
        }

        /// <summary>
        /// Each frame sets all three channels to red + 0.05, with alpha 1, until the colour equals
        /// white. From Color.gray (0.5) this takes about ten frames: 0.55, 0.6 … A value at or
        /// above 1 is replaced by exact white so the equality check ends the loop.
        /// </summary>
        private IEnumerator FadeClothCR()
        {
            while (areaClothImage.color != Color.white)
            {
                var gray = areaClothImage.color.r + 0.05f;

                if (gray >= 1f) 
                {
                    areaClothImage.color = Color.white;
                }
                else
                {
                    areaClothImage.color = new Color(gray, gray, gray);
                }

                yield return null;
            }
        }
    }
}
