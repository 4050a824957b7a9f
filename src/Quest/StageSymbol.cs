/*
 * Represents one stage on the stage select map as a face icon, a name label, a course line, clear,
 * new and boss marks, an optional hint and a captain body model. Init stores the owner, group,
 * stage and captain node and builds the icon, which UpdateState and SetSecret then use, so Init's
 * animation must have run first. UpdateState derives the opened flag from the group and sets the
 * marks, and ShowEffectOnStart plays the open animation for groups still needing it. The captain
 * body loads asynchronously through CreateBody and is shown only while the symbol is selected and
 * allowed to show a body.
 */
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common.Sounds.CriWare;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest
{
    public class StageSymbol : Belretec.Common.UI.Input.Single.EventResponder
    {
        private static readonly string NewOpenAnimationName = "NewOpen";

        /// <summary>
        /// Tint for the course line once the stage is open; closed lines stay white.
        /// </summary>
        private static readonly Color OpenPathColor = new Color32(255, 206, 5, 255);

        private static readonly string SecretEnemyName = "？？？";

        /// <summary>
        /// A hidden body is moved far off to this local position instead of being deactivated, and
        /// the visible position is used while it is shown.
        /// </summary>
        private static readonly Vector3 LocalInvisiblePosition = Vector3.one * 4096;
        private static readonly Vector3 LocalVisiblePosition = new Vector3(0, 0, -150);
        private static readonly Vector3 LocalScale = new Vector3(45, 45, 45);
        private static readonly Quaternion LocalRotation = Quaternion.Euler(0, 160, 0);

        [SerializeField] private RectTransform iconArea = null;
        [SerializeField] private Common.AnimatorHelper animator = null;
        [SerializeField] private StageFaceIcon faceIconPrefab = null;
        [SerializeField] private Image stageCloth = null;
        [SerializeField] private Image courseLine = null;
        [SerializeField] private Text nameText = null;
        [SerializeField] private GameObject newImageObject = null;
        [SerializeField] private Image clearImage = null;
        [SerializeField] private Image bossImage = null;

        [SerializeField] private RectTransform hintParent = null;
        [SerializeField] private Common.UI.OpenCloseAnimatorOwner hintAnimator = null;

        protected StageFaceIcon icon = null;
        protected StageNameState stageNameState;

        private bool isOpened = false;

        /// <summary>
        /// Idle pose per weapon id of the thumbnail card. Key -1 is the fallback used when the card
        /// or its weapon id has no entry.
        /// </summary>
        private Dictionary<long, CaptainUnitBody.Pose> idlingPoseDict = new Dictionary<long, CaptainUnitBody.Pose>() {
            { -1, CaptainUnitBody.Pose.Idle },
            { 1, CaptainUnitBody.Pose.IdleOnStageSelectSword },
            { 2, CaptainUnitBody.Pose.IdleOnStageSelectSpear },
            { 3, CaptainUnitBody.Pose.IdleOnStageSelectBow }
        };

        /// <summary>
        /// Null until the face icon has been created.
        /// </summary>
        public Sprite CardSprite => icon == null ? null : this.icon.CardSprite;

        public bool IsOpened => isOpened;

        /// <summary>
        /// Starts as the shared empty event, and SetTapAction substitutes that event for a null
        /// action.
        /// </summary>
        private event System.Action<StageGroup> tapAction = Common.GlobalEvent<StageGroup>.EmptyEvent;

        public long StageId {
            get {
                return this.stage.data.id;
            }
        }

        private IStageStateOwner stateOwner = null;
        private StageGroup stageGroup = null;
        private Stage stage = null;
        private CaptainUnitBody unitBody = null;
        /// <summary>
        /// Showing the body needs all three flags: a loaded body, selection, and permission from
        /// ShowUnitBody. The body state is re-evaluated whenever any of them changes.
        /// </summary>
        private bool isLoadedUnitBody = false;
        private bool isSelected = false;
        private bool canShowUnitBody = false;
        RectTransform captainNode;

        public void InitStageNameState(StageNameState state)
        {
            this.stageNameState = state;
        }

        public void InitStageCloth(Sprite sprite)
        {
            this.stageCloth.sprite = sprite;
            this.stageCloth.enabled = true;
        }

        /// <summary>
        /// Copies position, size, scale, rotation and sprite from a template image so each symbol's
        /// line matches its layout. A null template hides the line.
        /// </summary>
        public void InitCourseLine(Image origin)
        {
            if (origin != null) {
                this.courseLine.rectTransform.localPosition = origin.rectTransform.localPosition;
                this.courseLine.rectTransform.sizeDelta = origin.rectTransform.sizeDelta;
                this.courseLine.rectTransform.localScale = origin.rectTransform.localScale;
                this.courseLine.rectTransform.localEulerAngles = origin.rectTransform.localEulerAngles;
                this.courseLine.sprite = origin.sprite;
                this.courseLine.gameObject.SetActive(true);
            } else {
                this.courseLine.gameObject.SetActive(false);
            }
        }

        public void InitStageHint(GameObject origin)
        {
            if (origin != null) {
                // Each non-null call adds another hint instance under hintParent, and existing
                // children are not removed.
                var hint = Instantiate(origin);
                hint.transform.SetParent(hintParent, false);
                hintParent.gameObject.SetActive(true);
            } else
                hintParent.gameObject.SetActive(false);
        }

        public AnimationBlockLibrary.AnimationBlock Init(IStageStateOwner stateOwner, StageGroup group, Stage stage, RectTransform captainNode, System.Action<StageGroup> action)
        {
            this.stateOwner = stateOwner;
            this.stageGroup = group;
            this.stage = stage;
            this.captainNode = captainNode;

            // The steps are added to a parallel collection. The icon comes from CreateFaceIcon,
            // and SetBoss reads the group stored just above.
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                SetTapAction(action);
            }));
            anim.Add(this.CreateFaceIcon(group.data.id, this.iconArea, group.data.isBoss));
            anim.Add(() => {
                SetBoss(this.stageGroup.data.isBoss);
            });
            return anim;
        }

        public AnimationBlockLibrary.AnimationBlock UpdateState()
        {
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                // A group that is open but still waiting for its open effect counts as closed
                // here, so it keeps the secret look until ShowEffectOnStart plays. For example,
                // isOpened true and isNeedOpenEffect true give false, and the clear and new marks
                // then stay off.
                this.isOpened = this.stageGroup.isOpened && !this.stageGroup.isNeedOpenEffect;
                SetEnemyName(this.isOpened);
                SetSecret(!this.isOpened);
                this.SetPath(this.isOpened);
                this.SetClear(this.isOpened && this.stageGroup.isClear);
                this.SetNew(this.isOpened && !this.stageGroup.isClear && this.stageGroup.isNew);
            }));
            // This step finishes only when icon image loading reports back through the callback.
            anim.Add(new AnimationBlockLibrary.SingleAnimation((System.Action callback) => {
                this.LoadSymbolIcons().Execute(callback);
            }));
            return anim;
        }

        public AnimationBlockLibrary.AnimationBlock ShowEffectOnStart(System.Action<StageGroup, Stage> changeSelection)
        {
            return new AnimationBlockLibrary.SingleAnimation((callback) => {
                // After the animation, the opened flag takes the group's own value, the new mark
                // is forced on, and the caller is told to select this stage. Groups without a
                // pending effect complete at once.
                if (this.stageGroup.isNeedOpenEffect) {
                    this.NewOpenAnim().Execute(() => {
                        this.isOpened = this.stageGroup.isOpened;
                        this.SetNew(true);
                        changeSelection.SafeCall(this.stageGroup, this.stage);
                        callback.SafeCall();
                    });
                } else {
                    callback.SafeCall();
                }
            });
        }

        public void CreateBody()
        {
            long cardId = stage.data.thumbnailCardId;
            // The body arrives later through the coroutine callback. isLoadedUnitBody is set only
            // after the first show/hide decision, so earlier SetSelected and ShowUnitBody calls
            // just record their flags.
            StartCoroutine(CaptainUnitBody.InstantiateUnitBodyCR(cardId, (CaptainUnitBody obj) => {
                unitBody = obj;
                unitBody.SetParent(captainNode);
                unitBody.transform.localScale = LocalScale;
                unitBody.transform.localRotation = LocalRotation;
                ShowOrHideCaptainUnitBody();
                isLoadedUnitBody = true;
            }));
        }

        public void SetEnemyName(bool isOpened)
        {
            // Closed stages always show the placeholder. Open stages show the thumbnail card
            // hero's main name when the name state is Character, or the placeholder if that card
            // or hero is absent. Otherwise they show the stage group's name, or empty.
            var name = !isOpened
                ? SecretEnemyName :
                    this.stageNameState == StageNameState.Character
                        ? stage.thumbnailCard.FlatMap(card => card.HeroData)
                                              .Map(hero => hero.mainName)
                                              .GetOrElse(SecretEnemyName)
                      : stage.data.StageGroupOpt
                             .Map(group => group.name)
                             .GetOrElse(string.Empty);
            this.nameText.enabled = true;
            this.nameText.text = name;
        }

        public void SetSecret(bool isSecret)
        {
            this.icon.SetSecret(isSecret);
        }

        public void HideSecret()
        {
            SetSecret(false);
        }

        public void RevealName()
        {
            SetEnemyName(true);
            SetPath(true);
        }

        public void SetPath(bool isOpen)
        {
            this.courseLine.color = !isOpen ? Color.white : OpenPathColor;
        }

        public void SetNew(bool isNew)
        {
            this.newImageObject.SetActive(isNew);
        }

        public void SetClear(bool isClear)
        {
            this.clearImage.enabled = isClear;
        }

        public void SetBoss(bool isBoss)
        {
            this.bossImage.enabled = isBoss;
        }

        public void SetSelected(bool isSelected)
        {
            // The hint animation follows selection even before the body is loaded, while the body
            // itself is updated only once loading has finished.
            this.icon.SetChoice(isSelected);
            this.isSelected = isSelected;
            if (isSelected) {
                hintAnimator.Show(null);
            } else {
                hintAnimator.Hide(null);
            }
            if (!isLoadedUnitBody)
                return;
            ShowOrHideCaptainUnitBody();
        }

        protected override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            Constants.SoundConst.OKSEPath.Play();
            // The click sound plays on every tap, but closed symbols do not forward the tap.
            if (this.IsOpened)
                this.tapAction(this.stageGroup);
        }

        protected void SetTapAction(System.Action<StageGroup> action)
        {
            this.tapAction = action ?? Common.GlobalEvent<StageGroup>.EmptyEvent;
        }

        protected AnimationBlockLibrary.AnimationBlock LoadSymbolIcons()
        {
            AnimationBlockLibrary.ParallelAnimationCollection anim = new AnimationBlockLibrary.ParallelAnimationCollection();
            // With no thumbnail card nothing is added, so the icon image is left as is.
            this.stage.thumbnailCard.Foreach(card => anim.Add(this.CoroutineAnimation(this.LoadIconImage(this.icon, card))));

            return anim;
        }

        protected System.Collections.IEnumerator LoadIconImage(StageFaceIcon icon, Common.Storage.CardData card)
        {
            // Waits one frame before starting the download. A missing sprite leaves the icon
            // unchanged.
            yield return null;
            yield return StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<Sprite>(card.CardHeroThumbnailImagePath, spriteOpt => {
                spriteOpt.Foreach(sprite => icon.SetIcon(sprite));
            }));
        }

        protected AnimationBlockLibrary.AnimationBlock NewOpenAnim()
        {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(this.animator.PlayAnimationWithTrigger(StageSymbol.NewOpenAnimationName));
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                // Only a stored entry for this group clears isNeedOpenEffect; without one, the
                // flag stays set after the animation.
                var stageDataOpt = Common.Storage.Local.NewOpenQuestGroupStorage.Instance.GetDataById(this.stageGroup.data.id);
                if (stageDataOpt.IsDefined)
                {
                    var stageData = stageDataOpt.Get();
                    stageData.isNotified = true; // 演出再生済みであることを記録しておく。(他のステージ遷移で再読み込みが走らないように）
                    Common.Storage.Local.NewOpenQuestGroupStorage.Instance.Save(stageDataOpt.Get());
                    this.stageGroup.isNeedOpenEffect = false;
                }
            }));
            return anim;
        }

        protected AnimationBlockLibrary.AnimationBlock CreateFaceIcon(long groupId, RectTransform parentTransform, bool isBoss = false)
        {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                this.icon = Instantiate(this.faceIconPrefab);
                this.icon.SetFrame((isBoss == false) ? StageFaceIconType.Stage : StageFaceIconType.BossStage);
                this.icon.transform.SetParent(parentTransform, false);
                // Placed first among the siblings so it draws beneath the other children of the
                // area.
                this.icon.transform.SetAsFirstSibling();
            });
        }

        protected void ShowOrHideCaptainUnitBody()
        {
            if (unitBody == null) {
                return;
            }
            if (isSelected && canShowUnitBody) {
                ShowBodyAndSetPose();
            } else {
                HideBody();
            }
        }
        void ShowBodyAndSetPose()
        {
            unitBody.transform.localPosition = LocalVisiblePosition;
            long thumbnailCardId = stage.data.thumbnailCardId;
            var weaponOld = Common.Storage.CardStorage.Instance
                .GetDataById(thumbnailCardId)
                .Map(card => card.weaponId)
			;

            // Falls back to the -1 entry when the card is not in storage or its weapon id is not a
            // key. Weapon id 2, for example, picks IdleOnStageSelectSpear.
            var pose =
				weaponOld.IsEmpty ||
				!idlingPoseDict.TryGetValue(weaponOld.Get(), out CaptainUnitBody.Pose tmpPose) ? idlingPoseDict[-1] : tmpPose;

            unitBody.CurrentPose = pose;
            unitBody.UpdatePose();
        }
        public void ShowUnitBody(bool show)
        {
            canShowUnitBody = show;
            if (!isLoadedUnitBody)
                return;
            ShowOrHideCaptainUnitBody();
        }
        void HideBody()
        {
            // Hiding moves the body to the far position and resets it to the plain idle pose
            // rather than disabling the object.
            unitBody.transform.localPosition = LocalInvisiblePosition;
            unitBody.CurrentPose = CaptainUnitBody.Pose.Idle;
            unitBody.UpdatePose();
        }
    }
}
