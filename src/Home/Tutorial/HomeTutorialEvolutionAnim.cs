/*
 * Builds the tutorial step sequence for the evolution screen and hands it back as one animation
 * block for HomeTutorialUI to run. CreateAnimation chains shared steps from
 * HomeTutorialAnimUtility with local builders that emphasize targets, show a guide pointer, play a
 * talk step and wait for taps. Every local builder reads the same `util` instance, and several of
 * them resolve the evolution target card id through GetEvolutionTargetItemId. Steps run strictly
 * one after another, each finishing only when its callback fires.
 */
using System;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Network.API.Models;
using Belretec.Tutorial;
using Elrezo;
using UnityEngine;

namespace Belretec.Home.Tutorial
{
    public class HomeTutorialEvolutionAnim : MonoBehaviour
    {
        private HomeTutorialAnimUtility util;
        
        public HomeTutorialEvolutionAnim(HomeTutorialAnimUtility util)
        {
            this.util = util;
        }

        /// <summary>
        /// Steps run in list order: finish the composition result, go back, open the evolution
        /// menu, pick the target card, explain the gauge and stars, then decide and confirm. Each
        /// WaitForSwitchUI step sits after a tap that changes screens, so the next pointer is
        /// placed only once the new UI is up.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock CreateAnimation()
        {
            var all = new AnimationBlockLibrary.SequentialAnimationCollection();
            all.Add(util.Talk(2L));
            all.Add(WaitClickCompositionResultOk(GuidePointerType.TouchPowerUpOk, TutorialEmphasizeTargetType.PowerUpResultOk));
            all.Add(util.WaitButtonClick(GuidePointerType.TouchBackButton, TutorialEmphasizeTargetType.Back, false));
            all.Add(util.WaitForSwitchUI());
            all.Add(util.WaitButtonClick(GuidePointerType.TouchEvolutionMenu, TutorialEmphasizeTargetType.EvolutionMenu, false));
            all.Add(util.WaitForSwitchUI());
            all.Add(util.Talk(3L));
            // The item id is read here, while the sequence is built, whereas the star and decide
            // steps read it inside their lambdas when they run.
            all.Add(WaitClickEvolutionTarget(GuidePointerType.TouchEvolutionTarget, TutorialEmphasizeTargetType.EvolutionTargetScroll));
            all.Add(WaitGaugeExplanation(GuidePointerType.TouchEvolutionGauge, TutorialEmphasizeTargetType.EvolutionGauge));
            all.Add(WaitStarExplanation(GuidePointerType.TouchEvolutionStar, TutorialEmphasizeTargetType.EvolutionTargetScroll));
            all.Add(util.Talk(2L));
            all.Add(WaitClickEvolutionDecide(GuidePointerType.TouchEvolutionDecide, TutorialEmphasizeTargetType.EvolutionDecide));
            all.Add(util.WaitForNextFrame());
            all.Add(WaitClickEvolutionOk(GuidePointerType.TouchEvolutionOk, TutorialEmphasizeTargetType.EvolutionOk));
            return all;
        }
        
        /// <summary>
        /// Hides the talk UI and shows the invisible modal, then the step ends only when
        /// WaitButtonClickCore calls back after the highlighted result OK button is tapped.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock WaitClickCompositionResultOk(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            var series = new AnimationBlockLibrary.SequentialAnimationCollection();
            series.Add(util.HideTalkUI);
            series.Add(util.ShowInvisibleModal);
            series.Add((Action callback) =>
            {
                util.WaitButtonClickCore(guideType, targetType, callback, false);
            });
            return series;
        }

        private AnimationBlockLibrary.AnimationBlock WaitClickEvolutionTarget(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            return util.WaitScrollItemClick(guideType, targetType, GetEvolutionTargetItemId());
        }

        /// <summary>
        /// Takes the first captain from the current scene argument, falling back to the one in
        /// tutorial status storage. It then maps that captain to its owned card after composition
        /// and takes the card's id. The value 11 is returned when the chain yields nothing.
        /// </summary>
        private long GetEvolutionTargetItemId()
        {
            return SceneTransitionManager.Instance.GetCurrentSceneArg<HomeSceneTutorialArgument>()
                .Map(arg => arg.firstCaptain)
                .OrElse(() => Option<FirstCaptain>.Some(TutorialStatusStorage.Instance.GetFirstCaptain()))
                .Map(a => TutorialDeckCardStorage.Instance.GetCaptainOwnedCardInfoAfterComposition(a))
                .Map(a => a.id)
                .GetOrElse(11);
        }

        /// <summary>
        /// Explains the gauge. The guide pointer goes to the highest-priority target only, but
        /// every found target is emphasized during the talk and deemphasized afterwards. The talk
        /// view is raised to the Up mode while the pointer is shown and set back to Default at the
        /// end.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock WaitGaugeExplanation(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            return new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                var targets = TutorialTargetFinder.FindTargets<TutorialEmphasizeTarget>(targetType);
                // Callback is still invoked with no target so the surrounding sequence moves on
                // instead of waiting forever.
                if (targets.Count <= 0)
                {
                    Debug.LogError("not found target");
                    callback.Invoke();
                    return;
                }
                
                // Descending sort: priorities 5 and 1 put the 5 target first, so FirstOpt picks
                // it.
                targets.Sort((t1, t2) => t2.priority - t1.priority); // highest priority first
                
                // If the top target has no RectTransform, both halves fall back to empty
                // animations and the pointer steps do nothing.
                var anim = targets.FirstOpt()
                    .FlatMap(a => ConvertRectTransform(a))
                    .Map(a => util.GetGuidePointerAnimSet(guideType, a))
                    .GetOrElse(new Tuple<AnimationBlockLibrary.AnimationBlock, AnimationBlockLibrary.AnimationBlock>(AnimationBlockLibrary.AnimationBlock.EmptyAnimation, AnimationBlockLibrary.AnimationBlock.EmptyAnimation));

                var series = new AnimationBlockLibrary.SequentialAnimationCollection();
                series.Add(() => { util.ShowModal(); });
                series.Add(() => { util.ShowTalkUI(); });
                series.Add(() => { util.talkRoot.SetViewMode(HomeTutorialTalkRoot.ViewMode.Up); });
                series.Add(anim.Item1);
                series.Add(() =>
                {
                    foreach (var target in targets)
                    {
                        util.Emphasize(target.transform, "Emphasize");
                    }
                });
                // The step waits for util.Talk to call cb before deemphasizing.
                series.Add(cb => util.Talk(1, cb));
                series.Add(() =>
                {
                    foreach (var target in targets)
                    {
                        util.Deemphasize(target.transform);
                    }
                });
                series.Add(anim.Item2);
                series.Add(() => { util.talkRoot.SetViewMode(HomeTutorialTalkRoot.ViewMode.Default); });
                series.Execute(callback);
            });
        }

        /// <summary>
        /// Returns None when the component's transform is a plain Transform rather than a
        /// RectTransform.
        /// </summary>
        private Option<RectTransform> ConvertRectTransform(Component component)
        {
            var rt = component.transform as RectTransform;
            if (rt == null) return Option<RectTransform>.None();
            return Option<RectTransform>.Some(rt);
        }

        /// <summary>
        /// Explains the star display on the evolution target card. The card item is looked up by id
        /// at run time inside the scroll target, and it is emphasized with a pointer around one
        /// talk step.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock WaitStarExplanation(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            return new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                var targetOpt = TutorialTargetFinder.FindTarget<TutorialScrollTarget>(targetType);
                // Missing scroll target logs and calls back so the sequence continues. A found
                // scroll without the item falls through to the empty pair below.
                if (targetOpt.IsEmpty)
                {
                    Debug.LogError("not found target");
                    callback.Invoke();
                    return;
                }

                var anim = targetOpt
                    .FlatMap(a => a.GetScrollItemById(GetEvolutionTargetItemId()))
                    .Map(a => a.transform)
                    .Map(a => TargetEmphasizeAnimSet(a, guideType))
                    .GetOrElse(new Tuple<AnimationBlockLibrary.AnimationBlock, AnimationBlockLibrary.AnimationBlock>(AnimationBlockLibrary.AnimationBlock.EmptyAnimation, AnimationBlockLibrary.AnimationBlock.EmptyAnimation));
                var series = new AnimationBlockLibrary.SequentialAnimationCollection();
                series.Add(() => { util.ShowModal(); });
                series.Add(() => { util.ShowTalkUI(); });
                series.Add(anim.Item1);
                series.Add(cb => util.Talk(1, cb));
                series.Add(anim.Item2);
                series.Execute(callback);
            });
        }

        /// <summary>
        /// Returns a pair: the first block emphasizes the target and then runs the pointer's first
        /// animation, and the second deemphasizes it and then runs the pointer's second animation.
        /// Callers run the first before a talk and the second after it.
        /// </summary>
        private Tuple<AnimationBlockLibrary.AnimationBlock, AnimationBlockLibrary.AnimationBlock> TargetEmphasizeAnimSet(Transform targetTransform, GuidePointerType type)
        {
            var targetAnimSet = util.GetGuidePointerAnimSet(type, targetTransform as RectTransform);
            
            var eAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
            eAnim.Add(() => { util.Emphasize(targetTransform, "Emphasize"); });
            eAnim.Add(targetAnimSet.Item1);

            var dAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
            dAnim.Add(() => { util.Deemphasize(targetTransform); });
            dAnim.Add(targetAnimSet.Item2);
            
            return new Tuple<AnimationBlockLibrary.AnimationBlock, AnimationBlockLibrary.AnimationBlock>(eAnim, dAnim);
        }

        /// <summary>
        /// Both the chosen card and the detail panel stay emphasized while the player is prompted
        /// to tap the decide button. Either lookup may be empty, and Foreach then simply skips it.
        /// The highlights are removed in reverse order once the tap is done.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock WaitClickEvolutionDecide(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            return new AnimationBlockLibrary.SingleAnimation((cb) =>
            {
                var evolutionTargetOpt = TutorialTargetFinder.FindTarget<TutorialScrollTarget>(TutorialEmphasizeTargetType.EvolutionTargetScroll)
                    .FlatMap(a => a.GetScrollItemById(GetEvolutionTargetItemId()))
                    .Map(a => a.transform);
                var detailOpt = TutorialTargetFinder.FindTarget<TutorialEmphasizeTarget>(TutorialEmphasizeTargetType.EvolutionTargetDetail)
                    .Map(a => a.transform);

                var series = new AnimationBlockLibrary.SequentialAnimationCollection();
                series.Add(() =>
                {
                    evolutionTargetOpt.Foreach(a => util.Emphasize(a, "Emphasize"));
                    detailOpt.Foreach(a => util.Emphasize(a, "Emphasize"));
                });
                series.Add(util.WaitButtonClick(guideType, targetType));
                series.Add(() =>
                {
                    detailOpt.Foreach(a => util.Deemphasize(a));
                    evolutionTargetOpt.Foreach(a => util.Deemphasize(a));
                });
                series.Execute(cb);
            });
        }
        
        /// <summary>
        /// Same as the composition result step, except that the talk UI is not hidden first.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock WaitClickEvolutionOk(GuidePointerType guideType, TutorialEmphasizeTargetType targetType)
        {
            var series = new AnimationBlockLibrary.SequentialAnimationCollection();
            series.Add(util.ShowInvisibleModal);
            series.Add((Action callback) =>
            {
                util.WaitButtonClickCore(guideType, targetType, callback, false);
            });
            return series;
        }
    }
}
