/*
 * Builds the home tutorial's composition walkthrough as chained animation blocks, each finishing
 * only when the player completes the step. HomeTutorialAnimUtility holds the shared UI pieces: the
 * talk root, the modal, the top effect canvas and the touch effect. It turns talk sections, taps,
 * screen switches and clicks on specific buttons or scroll items into blocks that call back on
 * completion. A click step moves its target to another sorting layer and shows a guide pointer on
 * the effect canvas. It then hooks a one-shot listener, and after the click removes the pointer
 * and restores the layer, in that order. HomeTutorialCompositionAnim chains these steps in order,
 * and most target lookups happen when a step runs rather than when the chain is built.
 */
using Belretec;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.SavingScroll;
using Belretec.Tutorial;
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elrezo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EnumCardType = Belretec.Common.Enum.CardType;
using EnumRarity = Belretec.Common.Enum.Rarity;
using EnumFirstCaptain = Belretec.Common.Enum.FirstCaptain;
using UnityEngine.SceneManagement;


namespace Belretec.Home.Tutorial
{
    public class HomeTutorialAnimUtility
    {
        /// <summary>
        /// Sorting layer names handed to SortingLayerChanger.Apply; Emphasize is the default used
        /// by every click step below.
        /// </summary>
        const string EmphasizeLayerName = "Emphasize";
        const string OverEmphasizeLayerName = "OverEmphasize";

        public HomeTutorialTalkRoot talkRoot;
        public ModalPanel modal;
        public Canvas topEffectCanvas;
        public GameObject touchEffect;

        public HomeTutorialAnimUtility(HomeTutorialTalkRoot talkRoot, ModalPanel modal, Canvas topEffectCanvas, GameObject touchEffect)
        {
            this.talkRoot = talkRoot;
            this.modal = modal;
            this.topEffectCanvas = topEffectCanvas;
            this.touchEffect = touchEffect;
        }

        public void ShowTalkUI()
        {
            talkRoot.gameObject.SetActive(true);
        }
        public void HideTalkUI()
        {
            talkRoot.gameObject.SetActive(false);
        }
        /// <summary>
        /// A half-transparent modal dims the scene; targets raised by Emphasize stay visible above
        /// it.
        /// </summary>
        public void ShowModal()
        {
            modal.gameObject.SetActive(true);
            Color c = modal.panel.color;
            c.a = .5f;
            modal.panel.color = c;
        }
        /// <summary>
        /// Keeps the modal active, exactly as ShowModal does, but with alpha 0 so nothing is
        /// visibly dimmed.
        /// </summary>
        public void ShowInvisibleModal()
        {
            modal.gameObject.SetActive(true);
            Color c = modal.panel.color;
            c.a = 0;
            modal.panel.color = c;
        }
        public void HideModal()
        {
            modal.gameObject.SetActive(false);
        }

        /// <summary>
        /// Completes a frame later instead of synchronously; the click steps use it as a fallback
        /// when their target is missing, so the sequence moves on instead of stalling.
        /// </summary>
        public AnimationBlock WaitForNextFrame()
        {
            return new SingleAnimation(
                (callback) =>
                {
                    CoroutineRunner.Instance.SafeDoOnNextFrame(()=>{
                        callback.Invoke();
                    });
                });
        }

        /// <summary>
        /// The handler is declared as null first so the lambda can refer to itself and unhook from
        /// the modal's PointerClick before calling back, so a second tap cannot complete the step
        /// twice.
        /// </summary>
        public AnimationBlock WaitTouch()
        {
            return new SingleAnimation(
                (callback) =>
                {
                    UnityAction<PointerEventData> handler = null;
                    handler = (data) =>
                    {
                        modal.eventTrigger.PointerClick.RemoveListener(handler);
                        touchEffect.SetActive(false);

                        callback();
                    };
                    modal.eventTrigger.PointerClick.AddListener(handler);

                    touchEffect.SetActive(true);
                });
        }



        /// <summary>
        /// Completes when the home scene's switcher reports raycasts enabled again, which lets a
        /// step wait for the screen change started by the previous click before it looks up its own
        /// target.
        /// </summary>
        public AnimationBlock WaitForSwitchUI()
        {
            return new SingleAnimation(
                (callback) =>
                {
                    SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(ScenePath.Home).Switcher.AddEnabledRaycastOneTimeListener(callback);
                });
        }



        /// <summary>
        /// Hides the modal while talking so the talk root is in front and receives the taps that
        /// advance the section.
        /// </summary>
        public AnimationBlock Talk(long sceneCount)
        {
            return new SingleAnimation(
                 (callback) =>
                 {
                     ShowTalkUI();
                     HideModal();

                     Talk(sceneCount, callback);
                 });
        }

        /// <summary>
        /// The touch effect stays visible for the whole section and is turned off before the
        /// callback runs; SafeCall is used on the callback.
        /// </summary>
        public void Talk(long sceneCount, Action callback)
        {
            touchEffect.SetActive(true);
            talkRoot.PlaySection(sceneCount, () =>
            {
                touchEffect.SetActive(false);
                callback.SafeCall();
            }, true);
        }


        /// <summary>
        /// A null target is logged and ignored. A Canvas with a GraphicRaycaster is ensured before
        /// the layer change, and GetOrAddComponent reuses one changer per target across repeated
        /// calls.
        /// </summary>
        public void Emphasize(Transform target, string layerName = EmphasizeLayerName)
        {
            if (target == null)
            {
                Debug.LogError("emphasize target is null!");
                return;
            }

            SafeAddCanvas(target);

            SortingLayerChanger changer = target.GetOrAddComponent<SortingLayerChanger>();
            changer.Apply(layerName);
        }

        /// <summary>
        /// Does nothing if the target was never emphasized. The Canvas added by SafeAddCanvas is
        /// left in place, and the changer is removed only on request.
        /// </summary>
        public void Deemphasize(Transform target, bool needRemoveComponent = false)
        {
            if (target == null)
            {
                Debug.LogError("deemphasize target is null!");
                return;
            }
            var changer = target.GetComponent<SortingLayerChanger>();
            if (changer == null)
            {
                return;
            }

            changer.Revert();


            if (needRemoveComponent)
            {
                target.RemoveComponents<SortingLayerChanger>();
            }
        }

        /// <summary>
        /// An existing Canvas is left untouched so its own settings and raycaster are kept. A new
        /// one gets overrideSorting off and a GraphicRaycaster so the target's children can still
        /// be clicked.
        /// </summary>
        void SafeAddCanvas(Transform target)
        {
            if (target.GetComponent<Canvas>() != null)
            {
                return;
            }

            var canvas = target.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = false;
            canvas.gameObject.AddComponent<GraphicRaycaster>();
        }

        /// <summary>
        /// Takes the centre of the target rect in root-canvas coordinates and is used directly as
        /// localPosition on the top effect canvas.
        /// </summary>
        Vector2 GetLocalPositionOnEffectCanvas(RectTransform target)
        {
            var rectInfo = target.ComputeRectInRootCanvas();

            return rectInfo.center;
        }

        /// <summary>
        /// Returns an intro block that creates the pointer and an ending block that hides and
        /// destroys it; both share the captured pointer variable. A null rect, which also results
        /// when a plain Transform is passed through "as RectTransform", yields two empty blocks, so
        /// the step runs without a pointer.
        /// </summary>
        public System.Tuple<AnimationBlock, AnimationBlock> GetGuidePointerAnimSet(GuidePointerType type, RectTransform rectTransform)
        {
            if (rectTransform == null)
            {
                return new System.Tuple<AnimationBlock, AnimationBlock>(
                   AnimationBlock.EmptyAnimation,
                   AnimationBlock.EmptyAnimation);
            }

            GuidePointer pointer = null;
            var intro = new SingleAnimation(() =>
            {
                pointer = GuidePointer.Create(type);
                pointer.transform.SetParent(topEffectCanvas.transform, false);
                pointer.transform.localPosition = GetLocalPositionOnEffectCanvas(rectTransform);
            });
            // The null check covers an ending that runs without its intro having created a
            // pointer.
            var ending = new SingleAnimation(() =>
            {
                if (pointer != null)
                {
                    pointer.gameObject.SetActive(false);
                    GameObject.Destroy(pointer.gameObject);
                }
            });
            return new System.Tuple<AnimationBlock, AnimationBlock>(intro, ending);
        }

        /// <summary>
        /// With removeOriginalEvent the button's normal listeners are all cleared, so the click
        /// only advances the tutorial.
        /// </summary>
        public void AddButtonEvent(TutorialButtonTarget target, UnityAction action, bool removeOriginalEvent = false)
        {
            if (removeOriginalEvent)
            {
                target.button.onClick.RemoveAllListeners();
            }

            target.button.onClick.AddListener(action);
        }
        /// <summary>
        /// Dims the scene and hides the talk UI before waiting for the click.
        /// </summary>
        public AnimationBlock WaitButtonClick(GuidePointerType guideType, TutorialEmphasizeTargetType targetType, bool removeOriginalEvent = false)
        {
            return new SingleAnimation((callback) =>
            {
                ShowModal();

                 HideTalkUI();
    

                WaitButtonClickCore(guideType, targetType, callback, removeOriginalEvent);
            });
        }

        /// <summary>
        /// When the target is missing, the error is logged and the step completes on the next frame
        /// instead of blocking the sequence.
        /// </summary>
        public void WaitButtonClickCore(GuidePointerType guideType, TutorialEmphasizeTargetType targetType, Action callback, bool removeOriginalEvent = false)
        {
            var targetOpt = TutorialTargetFinder.FindTarget<TutorialButtonTarget>(targetType);
            if (targetOpt.IsEmpty)
            {
                Debug.LogError("not found button target {0}".Fmt(targetType));
                WaitForNextFrame().Execute(callback);
                return;
            }

            var target = targetOpt.Value;
            WaitButtonClickCoreAnim(guideType, target.transform, target, removeOriginalEvent).Execute(callback);
        }

        /// <summary>
        /// Emphasize, pointer in, wait for the click, pointer out, deemphasize. The click handler
        /// unhooks itself before continuing. With removeOriginalEvent false the button's own action
        /// also runs, which is how the menu clicks cause the screen switches that WaitForSwitchUI
        /// waits for.
        /// </summary>
        public AnimationBlock WaitButtonClickCoreAnim(
            GuidePointerType guideType,
            Transform emphasizeTarget,
            TutorialButtonTarget target,
            bool removeOriginalEvent = false)
        {
            var anims = GetGuidePointerAnimSet(guideType, emphasizeTarget as RectTransform);
            var coll = new SequentialAnimationCollection();
            coll.Add(() =>
            {
                Emphasize(emphasizeTarget, EmphasizeLayerName);
            });
            coll.Add(anims.Item1);
            coll.Add((cb) =>
            {
                var rem = removeOriginalEvent;
                UnityAction handler = null;
                handler = () =>
                {
                    target.button.onClick.RemoveListener(handler);
                    cb();
                };
                AddButtonEvent(target, handler, rem);
            });
            coll.Add(anims.Item2);
            coll.Add(() =>
            {
                Deemphasize(emphasizeTarget);
            });
            return coll;
        }

        /// <summary>
        /// Both long-press events are cleared so a long press on the item cannot trigger its usual
        /// action. Existing PointerClick listeners stay, and the added handler removes itself on
        /// the first click.
        /// </summary>
        public void AddScrollItemEvent(SingleTouchEventTrigger hookTarget, Action action)
        {
            hookTarget.onLongPress.RemoveAllListeners();

            hookTarget.LongPress.RemoveAllListeners();

            UnityAction<PointerEventData> handler = null;
            handler = _ =>
            {
                hookTarget.PointerClick.RemoveListener(handler);
                action.SafeCall();
            };

            hookTarget.PointerClick.AddListener(handler);
        }

        /// <summary>
        /// Same shape as WaitButtonClick, but the target is the scroll item with the given id.
        /// </summary>
        public AnimationBlock WaitScrollItemClick(GuidePointerType guideType, TutorialEmphasizeTargetType targetType, long id)
        {
            return new SingleAnimation((callback) =>
            {
                ShowModal();
                HideTalkUI();


                WaitScrollItemClickCore(guideType, targetType, id, callback);
            });
        }
        /// <summary>
        /// The scroll target must exist and must contain an item trigger for the id; either failure
        /// logs and completes on the next frame.
        /// </summary>
        public void WaitScrollItemClickCore(GuidePointerType guideType, TutorialEmphasizeTargetType targetType, long id, Action callback)
        {
            var targetOpt = TutorialTargetFinder.FindTarget<TutorialScrollTarget>(targetType);
            var triggerOpt = targetOpt.FlatMap(a => a.GetScrollItemEventTriggerById(id));
            if (triggerOpt.IsEmpty)
            {
                Debug.LogError("not found button target {0}".Fmt(targetType));
                WaitForNextFrame().Execute(callback);
                return;
            }

            // Scrolling is locked on both axes so the item stays under the guide pointer; nothing
            // in this class turns it back on.
            targetOpt.FlatMap(a => a.ScrollView)
                .Map(a => a.ScrollRect)
                .Foreach(a =>
                {
                    a.vertical = false;
                    a.horizontal = false;

                });


            WaitScrollItemClickCoreAnim(guideType, triggerOpt.Value.transform, triggerOpt.Value).Execute(callback);
        }

        /// <summary>
        /// The pointer is placed over the trigger, while emphasis goes to emphasizeTransform;
        /// WaitScrollItemClickCore passes the trigger's own transform for both.
        /// </summary>
        public AnimationBlock WaitScrollItemClickCoreAnim(GuidePointerType guideType, Transform emphasizeTransform, SingleTouchEventTrigger hookTargetTrigger)
        {
            var anims = GetGuidePointerAnimSet(guideType, hookTargetTrigger.transform as RectTransform);
            var coll = new SequentialAnimationCollection();
            coll.Add(() =>
            {
                Emphasize(emphasizeTransform, EmphasizeLayerName);
            });
            coll.Add(anims.Item1);
            coll.Add((cb) =>
            {
                AddScrollItemEvent(hookTargetTrigger, () =>
                {
                    cb();
                });
            });
            coll.Add(anims.Item2);
            coll.Add(() =>
            {
                Deemphasize(emphasizeTransform);
            });

            return coll;
        }
    }


    /// <summary>
    /// Chains HomeTutorialAnimUtility steps into the composition walkthrough: menu navigation,
    /// target choice, auto select, decide and confirm.
    /// </summary>
    public class HomeTutorialCompositionAnim
    {
        HomeTutorialAnimUtility util;

        public HomeTutorialCompositionAnim(
            HomeTutorialAnimUtility util)
        {
            this.util = util;
        }

        /// <summary>
        /// Each menu click is followed by WaitForSwitchUI so the next target is looked up only
        /// after the new screen is ready.
        /// </summary>
        public AnimationBlock CreateAnimation()
        {
            var anim = new SequentialAnimationCollection();

            anim.Add(util.Talk(1));

            anim.Add(util.WaitButtonClick(GuidePointerType.TouchCardMenu, 
                TutorialEmphasizeTargetType.CardMenu));
            anim.Add(util.WaitForSwitchUI());

            anim.Add(util.WaitButtonClick(GuidePointerType.TouchCompositionMenu, 
                TutorialEmphasizeTargetType.CompositionMenu));
            anim.Add(util.WaitForSwitchUI());

            anim.Add(util.Talk(3));

            anim.Add(WaitClickCompositionTarget(GuidePointerType.TouchCompositionTarget, 
                TutorialEmphasizeTargetType.CompositionTargetScroll));

            anim.Add(util.Talk(1));

            anim.Add(util.WaitButtonClick(
                GuidePointerType.TouchCompositionAutoSelect, 
                TutorialEmphasizeTargetType.CompositionAutoSelect));


            anim.Add(WaitClickCompositionDecide(
                GuidePointerType.TouchCompositionDecideConsumes, 
                TutorialEmphasizeTargetType.CompositionDecide));

            // An invisible modal goes up and one frame passes before the Ok step looks up its
            // button.
            anim.Add(util.ShowInvisibleModal);

            anim.Add((callback)=>{
                CoroutineRunner.Instance.SafeDoOnNextFrame(callback);
            });

            anim.Add(WaitClickCompositionOk(
                GuidePointerType.TouchCompositionOk, 
                TutorialEmphasizeTargetType.CompositionOk));

            return anim;
        }


        /// <summary>
        /// The card id is resolved when CreateAnimation builds the chain, not when the step runs.
        /// It comes from the scene argument's first captain, else the stored first captain, mapped
        /// through the tutorial deck storage. GetOrElse supplies 11 only if the chain ends empty.
        /// </summary>
        AnimationBlock WaitClickCompositionTarget(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            var cardId =
                SceneTransitionManager.Instance.GetCurrentSceneArg<HomeSceneTutorialArgument>()
                .Map(arg => arg.firstCaptain)
                .OrElse(() => Option<EnumFirstCaptain>.Some(Common.Storage.Local.TutorialStatusStorage.Instance.GetFirstCaptain()))
                .Map(id => Common.Storage.TutorialDeckCardStorage.Instance.GetCaptainOwnedCardInfoAfterBattle(id))
                .Map(id => id.id)
                .GetOrElse(11);



            return util.WaitScrollItemClick(guideType, 
                targetType, cardId);
        }

        /// <summary>
        /// Built lazily, so the consume items and detail panel are looked up when the step runs,
        /// after the previous steps have filled the screen.
        /// </summary>
        AnimationBlock WaitClickCompositionDecide(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            return new SingleAnimation((cb) =>
            {
                // This also strips the consume items' listeners, so they are shown but cannot be
                // used during this step.
                var consumeTargets = GetConsumeTargetsWithoutOriginalEvents();
                var detailTargetOpt = TutorialTargetFinder.FindTarget<TutorialEmphasizeTarget>(TutorialEmphasizeTargetType.CompositionTargetDetail);

                var anim = new SequentialAnimationCollection();
                // Consume items and the detail panel are raised along with the decide button so
                // the player sees what will be consumed above the dimmed scene.
                anim.Add(()=>{
                    consumeTargets.ForEach(t => util.Emphasize(t, "Emphasize"));
                    detailTargetOpt.Foreach(t => util.Emphasize(t.transform, "Emphasize"));
                });


                // The decide button keeps its original action (removeOriginalEvent false), so the
                // click really performs the composition.
                anim.Add(util.WaitButtonClick(
                    guideType,
                    targetType,
                    removeOriginalEvent: false));

                // Undone in reverse order once the decide click has completed.
                anim.Add(() =>
                {
                    detailTargetOpt.Foreach(t => util.Deemphasize(t.transform));
                    consumeTargets.ForEach(t => util.Deemphasize(t));
                });

                anim.Execute(cb);
            });
        }

        /// <summary>
        /// The consume items are the reward cards for the first captain. Each item found in the
        /// consume scroll loses all long-press and click listeners, and the method returns the
        /// transforms of the items that exist, skipping ids with no item. It returns an empty list
        /// if the scroll itself is missing.
        /// </summary>
        private List<Transform> GetConsumeTargetsWithoutOriginalEvents()
        {
            var SceneArg = SceneTransitionManager.Instance.GetCurrentSceneArg<HomeSceneTutorialArgument>();

            var rewardInfos = Common.Storage.TutorialDeckCardStorage.Instance
                .GetRewardCards(
                    SceneArg.Map(a=>a.firstCaptain)
                    .GetOrElse(Common.Storage.Local.TutorialStatusStorage.Instance.GetFirstCaptain()));

            var targetOpt =
                TutorialTargetFinder.FindTarget<TutorialScrollTarget>(TutorialEmphasizeTargetType.CompositionConsumeScroll);
            if (targetOpt.IsEmpty)
            {
                Debug.LogError("not found consume scroll target");
                return new List<Transform>();
            }

            // ToList forces the listener removal to run now, before the transforms are collected.
            rewardInfos
                .Select(info => info.id)
                .Select(id => targetOpt.Value.GetScrollItemEventTriggerById(id))
                .ToList()
                .ForEach(
                    triggerOpt => triggerOpt.Foreach(trigger =>
                    {
                        trigger.onLongPress.RemoveAllListeners();
                        trigger.LongPress.RemoveAllListeners();
                        trigger.PointerClick.RemoveAllListeners();

                    }));


            return rewardInfos
            .Select(info => info.id)
             .Select(id => targetOpt.Value.GetScrollItemById(id))
            .Where(a => a.IsDefined)
            .Select(a => a.Value.transform)
            .ToList();
        }

        /// <summary>
        /// Unlike WaitButtonClick, this does not dim the scene or hide the talk UI; it only raises
        /// an invisible modal before waiting on the Ok button.
        /// </summary>
        AnimationBlock WaitClickCompositionOk(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            var anims = new SequentialAnimationCollection();
            anims.Add(util.ShowInvisibleModal);
            anims.Add((cb) =>
            {
                util.WaitButtonClickCore(
                    guideType,
                    targetType,
                    cb, removeOriginalEvent: false);
            });

            return anims;
        }



    }
}
