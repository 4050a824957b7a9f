/*
 * Defines the shared base for a battle piece that sits on a grid of Squares, keeping logical state
 * (square, owner, color, pending-check flags) apart from its visuals. Most operations return
 * AnimationBlocks for callers to run later, while the logical change they describe either happens
 * at once (swaps, removal) or when a returned MoveRequest delegate is invoked. Damage to many
 * units goes through BatchAttacked, which gathers each target's AttackedResponse in stages and
 * then runs BatchCheckAfterAttacked over every normal square. Player drags flow through
 * OperationMoveStart, OperationMoveProgress and OperationMoveEnd, which use CheckDrag to pick a
 * neighbouring square and SwapLogical to exchange squares. Status effects live in the shared
 * container reached through Singletons and are only queried or changed here.
 */
using Belretec.Battle.LogicalClone;
using Belretec.Battle.StatusEffects;
using Belretec.Common;
using Belretec.Common.Collections;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Tutorial;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.CharacterBody;

namespace Belretec.Battle
{
    /// <summary>
    /// Subclasses supply base and body creation, poses, damage handling, kill and attack checks,
    /// and removal animations. This class holds the grid movement, damage batching, status-effect
    /// bookkeeping and drag-swap logic they share.
    /// </summary>
    public abstract class Unit : MonoBehaviour, ILogicalCloneInitableGeneric, Skills.ISkillCaster, StatusEffects.IIsStatusEffectTarget, ILogicalCloneInitable<Unit>, IHasStatusEffects<Unit>
    {
        /// <summary>
        /// Passed to SetToMovingPose so the subclass can choose a pose. Normal or
        /// PushForward/PushBackward is chosen by the pushMove flag of the move requests, and Entry
        /// is used by EntryAnim.
        /// </summary>
        protected enum MovingPoseType
        {
            Normal, PushForward, PushBackward, Entry, Retreat
        }

        /// <summary>
        /// Assigned in Init and copied by LogicalCloneInit. Every field, player, controller and
        /// status-effect access goes through it, so nearly all members need Init to have been
        /// called first.
        /// </summary>
        private Singletons singletons;
        public Singletons Singletons { get { return singletons; } }

        [SerializeField]
        protected Square square;
        public Square Square {
            get { return square; }
            set {
                // The old square is released only if it still points at this unit. After
                // SwapLogical's first assignment, another unit has already claimed that square, so
                // this check keeps the link from being wiped.
                if (square != null && square.unit == this) {
                    square.unit = null;
                }
                square = value;
                if (square != null) {
                    square.unit = this;
                }
            }
        }

        /// <summary>
        /// True only when the unit has a square whose row equals the front row the field reports
        /// for this column and owner. A unit with no square is never on the front line.
        /// </summary>
        public bool IsOnFrontLine {
            get {
                return Square != null && Singletons.field.ColFront(Square.location.x, Owner) == Square.location.y;
            }
        }

        public GameObject colliderObject;

        public Transform TransformForSkill { get { return transform; } }

        [SerializeField]
        private Player owner;
        /// <summary>
        /// The setter only stores the value. Nothing here updates color or square ownership when
        /// the owner changes.
        /// </summary>
        public Player Owner {
            get { return owner; }
            set {
                owner = value;
            }
        }

        private bool visible = true;
        /// <summary>
        /// Toggles the collider, base and body together. The matched flag survives hiding: the
        /// effect is turned off, but the flag is put back, so showing the unit again restores the
        /// effect.
        /// </summary>
        public virtual bool Visible {
            get { return visible; }
            set {
                visible = value;
                // colliderObject is used without a null check here, unlike in Interactable.
                colliderObject.SetActive(value);
                if (UnitBase != null) {
                    UnitBase.gameObject.SetActive(value);
                }
                if (UnitBody != null) {
                    UnitBody.gameObject.SetActive(value);
                }

                if (value) {
                    //重ね掛け等で戦力増加中にバトル領域に戻ってきた場合
                    MatchedVisible = MatchedVisible;//MatchedVisibleの中でeffect表示処理
                } else {
                    //重ね掛け等で戦力増加中でバトル領域の外へ移動した場合
                    var next = MatchedVisible;
                    MatchedVisible = false;
                    matchedVisible = next;//エフェクトは非表示にし、状態は保存しておく
                }
            }
        }

        public GameObject touchEffect;
        public ManagedAudioSource dragSwapAudio;
        public ManagedAudioSource operationSwapAudio;

        [SerializeField]
        private Belretec.Common.Enum.UnitColor color = Belretec.Common.Enum.UnitColor.None;

        private bool matchedVisible;
        /// <summary>
        /// Logical "matched" flag. Setting it also drives the effect's visibility, but
        /// MatchedEffectVisible can be set alone, and Visible uses that to hide the effect while
        /// keeping the flag.
        /// </summary>
        public bool MatchedVisible
        {
            get { return matchedVisible; }
            set
            {
                matchedVisible = value;
                MatchedEffectVisible = value;
            }
        }

        #region Fake_Matched_effect_visible_control
        [SerializeField]
        private UnitMatchedEffect matchedEffect;
        private bool matchedEffectVisible;
        /// <summary>
        /// The setter dereferences matchedEffect. Init creates it in the first step of its
        /// sequence, before the later step that sets MatchedVisible to false.
        /// </summary>
        public bool MatchedEffectVisible {
            get { return matchedEffectVisible; }
            set
            {
                matchedEffectVisible = value;
                matchedEffect.gameObject.SetActive(value);
            }
        }

        #endregion
        /// <summary>
        /// Stores the value only. Visuals follow only when UpdateVisibleColor is called, which Init
        /// does with the color it captured.
        /// </summary>
        public UnitColor Color
        {
            get { return color; }
            set
            {
                color = value;
            }
        }
        /// <summary>
        /// The base version only recolors the matched effect. Overrides can recolor more parts.
        /// </summary>
        protected virtual void UpdateEffectsColor(UnitColor color) {
            matchedEffect.Color = color;
        }

        /// <summary>
        /// Needs Owner to be set. Init assigns Owner before calling this.
        /// </summary>
        public void SetRandomColor()
        {
            Color = Owner.camp.GetRandomColor();
        }

        public void UpdateVisibleColor()
        {
            UpdateVisibleColor(Color);
        }
        /// <summary>
        /// Takes an explicit color so that animation steps can apply a value captured earlier
        /// instead of the current Color.
        /// </summary>
        public virtual void UpdateVisibleColor(UnitColor color) {
            UpdateEffectsColor(color);
        }

        public void UpdateVisiblePosition()
        {
            UpdateVisiblePosition(Square);
        }
        /// <summary>
        /// Places the unit at the square's position plus offsetFromSquare and copies the square's
        /// rotation. A null square leaves the transform untouched.
        /// </summary>
        public void UpdateVisiblePosition(Belretec.Battle.Square sq)
        {
            if (sq != null) {
                transform.position = sq.transform.position + offsetFromSquare;
                transform.localRotation = sq.Rotation;
            }
        }

        protected Vector3 offsetFromSquare;

        /// <summary>
        /// Moves the unit by the change in offset, not to an absolute spot, so a unit that is off
        /// its square keeps its relative placement. For example, changing the offset from zero to
        /// (0,0.5,0) raises it by 0.5, and setting the same offset again moves nothing.
        /// </summary>
        public void SetOffsetFromSquare(Vector3 offset)
        {
            transform.position += offset - offsetFromSquare;
            offsetFromSquare = offset;
        }

        public void UpdatePose()
        {
            // Skips the update while the body is inactive, for example after Visible was set to
            // false.
            if (UnitBody.gameObject.activeInHierarchy) {
                UnitBody.UpdatePose();
            }
        }

        /// <summary>
        /// These timings are serialized per unit. MoveToCR divides the frame time by them, so they
        /// are seconds per square moved. dragSensitivity is the fraction of the centre-to-edge
        /// distance that CheckDrag requires before the unit leaves its square.
        /// </summary>
        [SerializeField]
        protected float normalMoveTime = -1;
        [SerializeField]
        protected float pushMoveTime = -1;
        [SerializeField]
        protected float entryMoveTime = -1;
        [SerializeField]
        protected float dragSensitivity = -1;

        /// <summary>
        /// Pairs a move's animation with a flag that RequestMoveForwardCore sets when the unit
        /// steps from a spawn square onto a non-spawn square.
        /// </summary>
        public struct MoveRequestReturn
        {
            public readonly AnimationBlockLibrary.AnimationBlock anim;
            public readonly bool freshReinforcement;
            public MoveRequestReturn(AnimationBlockLibrary.AnimationBlock anim, bool freshReinforcement)
            {
                this.anim = anim;
                this.freshReinforcement = freshReinforcement;
            }
        }
        /// <summary>
        /// Move requests return null when no move is possible. Otherwise they return this delegate,
        /// which commits the square change as soon as it is invoked and hands back the animation to
        /// run later.
        /// </summary>
        public delegate MoveRequestReturn MoveRequest();

        protected AnimationBlockLibrary.AnimationBlock Init(Singletons singletons, Square square, Player owner, bool randomColor)
        {
            // The first four steps lazily create the matched effect, touch effect, base and body.
            // They run only when the sequence executes, whereas the logical assignments below take
            // effect as soon as Init is called.
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            seq.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                if (matchedEffect == null)
                {
                    matchedEffect = (Belretec.Common.OneSceneSingletonMonoBehaviour<Factories>.Instance).factory.UnitMatchedCircle();
                    matchedEffect.transform.SetParentOrigin(transform);
                }
            }));

            seq.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                if (touchEffect == null)
                {
                    touchEffect = (Belretec.Common.OneSceneSingletonMonoBehaviour<Factories>.Instance).factory.UnitTouchEffect();
                    touchEffect.transform.SetParent(transform);
                    touchEffect.transform.localPosition = UnityEngine.Vector3.zero;
                    touchEffect.SetActive(false);
                }
            }));

            seq.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                if (UnitBase == null)
                {
                    CreateBase();
                    UnitBase.transform.SetParentOrigin(transform);
                    // Offsets the base so that its center child lands on the unit's origin.
                    UnitBase.transform.localPosition = -UnitBase.center.localPosition;
                }
            }));

            // Body creation is itself an animation, so this step uses the callback form and
            // signals completion only after the body has been parented and placed at the base's
            // bodySpot. When a body already exists, it signals at once so the sequence continues.
            seq.Add(new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                if (UnitBody == null)
                {
                    var inner = new AnimationBlockLibrary.SequentialAnimationCollection();
                    inner.Add(CreateBody());

                    inner.Add(new AnimationBlockLibrary.SingleAnimation(() =>
                    {
                        UnitBody.transform.SetParentOrigin(transform);
                        UnitBody.transform.position = UnitBase.bodySpot.position;
                        UnitBody.transform.localRotation = UnityEngine.Quaternion.identity;
                    }));

                    inner.Execute(callback);
                }
                else
                {
                    callback();
                }
            }));

            this.singletons = singletons;

            // Goes through the Square setter, so the new square's unit link is set and any
            // previous square is released immediately.
            Square = square;
            Owner = owner;
            IsPendingCheckAfterAttacked = false;
            IsPendingCheckAfterKilled = false;

            if (randomColor)
            {
                SetRandomColor();
            }
            transform.parent = singletons.unitContainer.transform;

            // Square, Color and IsOnFrontLine are captured now, so logical changes made before the
            // sequence plays do not alter the initial placement, pose or color.
            var sq = Square;
            seq.Add(() =>
            {
                offsetFromSquare = Vector3.zero;
            });
            seq.Add(() =>
            {
                UpdateVisiblePosition(sq);
            });

            seq.Add(InitBody());
            var color = Color;
            var isOnFrontLine = IsOnFrontLine;
            seq.Add(() =>
            {
                SetToDefaultPose(isOnFrontLine);
                UpdateVisibleColor(color);
                RemoveAnimDone = false;
                MatchedVisible = false;
                // The collider stays disabled until something sets Interactable to true.
                Interactable = false;
            });

            // The list of effects to destroy is read when Init is called, not when this step
            // plays.
            seq.Add(RemoveAllStatusEffects());

            return seq;
        }

        /// <summary>
        /// Registers the source-to-clone mapping and copies only logical fields. The fields are
        /// assigned directly, bypassing the Square setter, so the source's square keeps pointing at
        /// the source.
        /// </summary>
        public virtual void LogicalCloneInit(Unit source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);

            singletons = source.singletons;
            square = source.square;
            owner = source.owner;
            color = source.color;

            RemoveAnimDone = source.RemoveAnimDone;
        }
        /// <summary>
        /// Passes each copied reference to the clone manager by ref so it can be redirected to its
        /// registered clone counterpart. This needs the referenced objects to have been registered
        /// through LogicalCloneInit.
        /// </summary>
        public virtual void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref singletons);
            cm.UpdateThis(ref square);
            cm.UpdateThis(ref owner);
        }


        /// <summary>
        /// Init relies on UnitBase being non-null after CreateBase, and on UnitBody being non-null
        /// once the CreateBody animation has completed.
        /// </summary>
        protected abstract void CreateBase();
        public abstract UnitBase UnitBase { get; }
        public abstract UnitBody UnitBody { get; }
        protected abstract AnimationBlockLibrary.AnimationBlock CreateBody();
        protected abstract AnimationBlockLibrary.AnimationBlock InitBody();

        /// <summary>
        /// The drag handlers use this captain's weapon to refresh the attack-area highlight.
        /// </summary>
        public abstract CaptainUnit MyCaptainUnit
        {
            get;
        }


        public virtual bool IsCaptainUnit { get { return false; } }
        public virtual CaptainUnit AsCaptainUnit { get { return null; } }

        /// <summary>
        /// Duration of the displaced unit's slide when it is swapped during a drag.
        /// </summary>
        [SerializeField]
        protected float dragSwapTime = -1;

        #region Normal_Moves
        public abstract void SetToDefaultPose(bool onFrontLine);
        public abstract AnimationBlockLibrary.AnimationBlock ChargeCaptain();
        public abstract MoveRequest RequestMoveForward(bool skipCaptains, bool pushMove = false, bool ignoreSquareOwnership = false);

        protected abstract void SetToMovingPose(MovingPoseType poseType);
        public abstract void StopMovingPose(bool onFrontLine = false);

        protected MoveRequest RequestMoveForwardCore(bool skipCaptains, bool pushMove, bool ignoreSquareOwnership)
        {
            // Steps forward one square at a time. It stops at the first free square that the owner
            // holds (or any square when ownership is ignored). When skipCaptains is set, it passes
            // over owned squares whose unit is a captain. Any other obstacle, or the edge, ends
            // with null. counter counts the squares crossed: with a captain directly ahead and a
            // free square behind it, counter is 2 and the move takes twice the base time.
            var tsq = Square;
            int counter = 0;
            bool go = true;
            while (go)
            {
                ++counter;
                go = false;
                tsq = tsq.AtForward;
                if (tsq != null && tsq.IsFree && (ignoreSquareOwnership || tsq.Owner == Owner))
                {
                    //noop
                }
                else
                {
                    if (skipCaptains && tsq != null && (ignoreSquareOwnership || tsq.Owner == Owner) && tsq.unit.IsCaptainUnit)
                    {
                        go = true;
                        continue;
                    }
                    else
                    {
                        tsq = null;
                    }
                }
            }

            if (tsq != null)
            {
                return () =>
                {
                    // Evaluated when the delegate is invoked, before Square is reassigned, so
                    // Square is still the origin square here.
                    var turnVisible = Square.IsSpawnSquare && !tsq.IsSpawnSquare;
                    var baseTime = pushMove ? pushMoveTime : normalMoveTime;
                    // The logical move is committed at invocation, while the visual move waits
                    // until the animation executes.
                    Square = tsq;
                    var anim = new AnimationBlockLibrary.SingleAnimation((callback) =>
                    {
                        SetToMovingPose(pushMove ? MovingPoseType.PushForward : MovingPoseType.Normal);
                        StartCoroutine(MoveToCR(tsq.transform.position + offsetFromSquare, baseTime * counter, transform, (currentPosition) =>
                        {
                            // A unit that starts hidden on a spawn square becomes visible once its
                            // interpolated position enters the field's visible area.
                            if (turnVisible && !Visible && Singletons.field.IsInVisibleArea(currentPosition))
                            {
                                Visible = true;
                            }
                        }, callback));
                    });
                    return new MoveRequestReturn(anim, turnVisible);
                };
            }

            return null;
        }

        public MoveRequest RequestMoveBackward(bool pushMove = false, bool ignoreSquareOwnership = false)
        {
            // Moves back exactly one square, with no captain skipping. The duration is the single
            // base time, and freshReinforcement is always false.
            var tsq = Square.AtBackward;
            if (tsq != null && tsq.IsFree)
            {

                if (ignoreSquareOwnership || tsq.Owner == Owner)
                {
                    return () =>
                    {
                        var turnInvisible = !Square.IsSpawnSquare && tsq.IsSpawnSquare;
                        var baseTime = pushMove ? pushMoveTime : normalMoveTime;
                        Square = tsq;
                        var anim = new AnimationBlockLibrary.SingleAnimation((callback) =>
                        {
                            SetToMovingPose(pushMove ? MovingPoseType.PushBackward : MovingPoseType.Normal);
                            StartCoroutine(MoveToCR(tsq.transform.position + offsetFromSquare, baseTime, transform, (currentPosition) =>
                            {
                                // The mirror of the forward case: a unit moving onto a spawn
                                // square hides once its position leaves the visible area.
                                if (turnInvisible && Visible && !Singletons.field.IsInVisibleArea(currentPosition))
                                {
                                    Visible = false;
                                }
                            }, callback));
                        });
                        return new MoveRequestReturn(anim, false);
                    };
                }
            }
            return null;
        }
        #endregion

        // target: 目標到達地点
        // time: 移動時間
        // transform: 移動させたいオブジェクト
        // visibilityAction: (currentPositionを受け取る) → void
        // callback: () → void
        protected static IEnumerator MoveToCR(Vector3 target, float time, Transform transform, Action<Vector3> visibilityAction = null, Action callback = null)
        {
            // Interpolates from the position the object has when the coroutine starts. The first
            // frame applies progress 0. After the loop, it snaps exactly to the target and reports
            // the final position before the callback. A time of zero finishes after one frame
            // because progress jumps past 1.
            var from = transform.position;
            var progress = 0f;

            while (progress < 1d) {
                transform.position = Vector3.LerpUnclamped(from, target, progress);
                progress += Time.deltaTime / time;
                visibilityAction.SafeCall(transform.position);
                yield return null;
            }
            transform.position = target;
            visibilityAction.SafeCall(target);
            callback.SafeCall();
        }

        protected static IEnumerator RotateToCR(Vector3 target, float time, Transform transform, Action callback = null)
        {
            // This overload does not yield, so the look rotation is computed when it is called,
            // not when the coroutine starts running.
            var toRotation = Quaternion.LookRotation(target - transform.position);
            return RotateToCR(toRotation, time, transform, callback);
        }
        /// <summary>
        /// Same progress scheme as MoveToCR, applied to rotation, with a final snap to the target
        /// and no visibility callback.
        /// </summary>
        protected static IEnumerator RotateToCR(Quaternion target, float time, Transform transform, Action callback = null) {
            var from = transform.rotation;
            var progress = 0f;

            while (progress < 1d) {
                transform.rotation = Quaternion.LerpUnclamped(from, target, progress);
                progress += Time.deltaTime / time;
                yield return null;
            }
            transform.rotation = target;

            callback.SafeCall();
        }

        public AnimationBlockLibrary.AnimationBlock EntryAnim()
        {
            // The pullback distance is measured from the column's front row for the owner, not
            // from the unit's own row. For example, on a field of height 6 with front row 2, the
            // left player pulls back 3 squares and the right player pulls back 4.
            int pullbackAmount;
            if (Owner == Singletons.players.LeftPlayer)
            {
                pullbackAmount = Singletons.field.ColFront(Square.location.x, Owner) + 1;
            }
            else
            {
                pullbackAmount = Singletons.field.Height - Singletons.field.ColFront(Square.location.x, Owner);
            }

            var collection = new AnimationBlockLibrary.SequentialAnimationCollection();
            collection.Add(() =>
            {
                Visible = false;
            });
            collection.Add(() =>
            {
                // Shifts the unit backwards along its local z axis by whole square heights,
                // relative to its position when the step plays.
                transform.position -= transform.rotation * (pullbackAmount * new Vector3(0.0f, 0.0f, Square.Height(Singletons)));
            });
            collection.Add(() =>
            {
                SetToMovingPose(MovingPoseType.Entry);
            });

            var sq = Square;
            collection.Add((callback) =>
            {
                // The duration scales with the pullback, so entry speed per square is the same
                // whatever the distance.
                StartCoroutine(MoveToCR(sq.transform.position + offsetFromSquare, pullbackAmount * entryMoveTime, transform, (currentPosition) =>
                {
                    if (!Visible && Singletons.field.IsInVisibleArea(currentPosition))
                    {
                        Visible = true;
                    }
                }, callback));
            });

            var onFront = IsOnFrontLine;//コルーチン内部で位置再計算されると事故につながるので退避
            collection.Add(() =>
            {
                SetToDefaultPose(onFront);
            });

            return collection;
        }

        /// <summary>
        /// Returns a staged response that BatchAttacked unwraps one stage at a time across all
        /// targets.
        /// </summary>
        public abstract AttackedResponse Attacked(int damage, Func<int, AnimationBlockLibrary.AnimationBlock> drainAction = null, bool ignoreDamageReduction = false);

        protected IReceivedDamageChangeStatusEffect CalculateReceivedDamageChange(ref int damage)
        {
            // Only the largest increase and the largest decrease among the affecting effects
            // count. Their sum is applied as a percentage with integer division. For example, +30,
            // +50 and -20 give 50 + (-20) = 30, so 10 damage becomes 10*130/100 = 13.
            IReceivedDamageChangeStatusEffect plusMax=null, minusMax=null;
            var plusMaxValue = 0;
            var minusMaxValue = 0;
            foreach (var s in AffectedByStatusEffects)
            {
                var iasc = s as IReceivedDamageChangeStatusEffect;
                if (iasc != null)
                {
                    var percentPointDifference = iasc.CalculateReceivedDamagePercentPointDifference(damage);
                    if (percentPointDifference > plusMaxValue)
                    {
                        plusMax = iasc;
                        plusMaxValue = percentPointDifference;
                    }
                    if (percentPointDifference < minusMaxValue)
                    {
                        minusMax = iasc;
                        minusMaxValue = percentPointDifference;
                    }
                }
            }

            var sumPDiff = plusMaxValue + minusMaxValue;
            if (sumPDiff != 0)
            {
                damage = damage * (100 + sumPDiff) / 100;
                // Returns the effect with the larger magnitude, or the decreasing one on a tie. If
                // the two cancel out, as +20 and -20 do, damage is unchanged and null is returned.
                return Mathf.Abs(plusMaxValue) > Mathf.Abs(minusMaxValue) ? plusMax : minusMax;
            }

            return null;
        }

        public bool IsInvulnerable()
        {
            // Any single effect implementing IInvulnerability is enough.
            foreach (var se in AffectedByStatusEffects)
            {
                if (se is IInvulnerability)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Holds three nested stages: method yields a function, which yields another, which yields
        /// the animation. BatchAttacked calls each stage for every target before calling the next
        /// stage for any target.
        /// </summary>
        public class AttackedResponse
        {
            public readonly Func<Func<AnimationBlockLibrary.AnimationBlock>> method;
            public AttackedResponse(Func<Func<AnimationBlockLibrary.AnimationBlock>> method)
            {
                this.method = method;
            }
        }

        /// <summary>
        /// Reset in Init and when consumed by CheckAfterAttacked. Only derived classes can set it.
        /// </summary>
        public bool IsPendingCheckAfterAttacked { get; protected set; }
        protected AnimationBlockLibrary.AnimationBlock CheckAfterAttacked()
        {
            // Runs only while an after-attack check is pending and no kill check is pending. It
            // clears the flag first so the check runs once. Otherwise it returns EmptyAnimation,
            // not null, because BatchCheckAfterAttacked adds this result without a null check.
            if(!IsPendingCheckAfterKilled && IsPendingCheckAfterAttacked)
            {
                IsPendingCheckAfterAttacked = false;
                return CheckAfterAttackedCore();
            }
            else
            {
                return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
            }
        }
        protected abstract AnimationBlockLibrary.AnimationBlock CheckAfterAttackedCore();
        #region Hint01

        //CheckAfterKilledが複数呼ばれるのを防ぐためのフラグ

        /// <summary>
        /// CheckAfterKilledが呼ばれるまでtrueのままになる。
        /// </summary>
        public bool IsPendingCheckAfterKilled { get; protected set; }

        /// <summary>
        /// 保留中の場合のみCheckAfterKilledCoreを実行する
        /// </summary>
        protected AnimationBlockLibrary.AnimationBlock CheckAfterKilled()
        {
            if (IsPendingCheckAfterKilled)
            {
                IsPendingCheckAfterKilled = false;
                return CheckAfterKilledCore();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// CheckAfterKilledの実体。
        /// </summary>
        protected abstract AnimationBlockLibrary.AnimationBlock CheckAfterKilledCore();

        /// <summary>
        /// BatchAttacked reads this to leave already-dead targets out before any damage is applied.
        /// </summary>
        public abstract bool HasBeenKilled { get; }

        #endregion

        #region Hint02
        /// <summary>
        /// まとめ攻撃の標準インターフェース
        /// </summary>
        public static AnimationBlockLibrary.AnimationBlock BatchAttacked(Singletons singletons, Player attacker, ICollection<Unit> targets, Func<Unit, AttackedResponse> damageMethod, Func<Dictionary<Unit, AnimationBlockLibrary.AnimationBlock>, AnimationBlockLibrary.AnimationBlock> visual, bool ignoreProtect = false, bool skipCheckAfter = false)
        {
            // Unless ignoreProtect is set, protection for the defending side is resolved first,
            // and its animation, if any, plays before the hits.
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            Protect.ProtectResponse pr;
            if (!ignoreProtect)
            {
                pr = Protect.Activate(singletons, attacker.OtherPlayer, targets);
            }
            else
            {
                pr = Protect.ProtectResponse.Empty();
            }
            if (!pr.IsEmpty)
            {
                seq.Add(pr.anim);
            }

            // Dead targets are filtered out before any damage method runs.
            var nonDeads = new LinkedHashSet<Unit>();
            foreach (var target in targets)
            {
                if (!target.HasBeenKilled)
                {
                    nonDeads.Add(target);
                }
            }

            // damageMethod runs for every survivor first, then every first-stage delegate, then
            // every second-stage one, each in target order. So one stage is complete for all
            // targets before the next stage starts for any target.
            var responses = new OrderedDictionary<Unit, Func<Func<AnimationBlockLibrary.AnimationBlock>>>();
            foreach (var target in nonDeads)
            {
                responses.Add(target, damageMethod(target).method);
            }

            var animMethods = new OrderedDictionary<Unit, Func<AnimationBlockLibrary.AnimationBlock>>();
            foreach (var kvp in responses)
            {
                animMethods.Add(kvp.Key, kvp.Value());
            }

            var anims = new Dictionary<Unit, AnimationBlockLibrary.AnimationBlock>();
            foreach (var kvp in animMethods)
            {
                anims.Add(kvp.Key, kvp.Value());
            }

            // visual receives the per-target animations and combines them into the block that
            // plays after protection.
            seq.Add(visual(anims));

            // skipCheckAfter lets a caller leave the after-attack and kill checks out of this
            // sequence.
            if (!skipCheckAfter)
            {
                //全マスの生存ユニットのCheckAfterAttackedを行う。
                seq.Add(BatchCheckAfterAttacked(singletons));
            }

            // The game-over check runs while the sequence is being built, not when it plays.
            // Protection's end action is added only if the game is not over at that point.
            if (singletons.mainLoop.UpdateAndCheckGameOver() == false)
            {
                if (!pr.IsEmpty)
                {
                    if(pr.endAction != null)
                    {
                        seq.Add(pr.endAction());
                    }
                }
            }

            return seq;
        }

        /// <summary>
        /// まとめ攻撃のCheckAfterAttackedインターフェース
        /// </summary>
        public static AnimationBlockLibrary.AnimationBlock BatchCheckAfterAttacked(Singletons singletons)
        {
            // Three phases play in order: after-attack checks for every unit on a normal square,
            // one after another; kill handling for non-captains in parallel; then captain kill
            // handling in a collection tied to mainLoop.StopAnimation. The check methods are
            // called while the sequence is built, so pending flags are consumed here, and units on
            // spawn squares are never visited.
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            var squares = singletons.field.AllNormalSquares;
            var collectiveAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
            seq.Add(collectiveAnim);

            foreach (var sq in squares)
            {
                var u = sq.unit;
                if (u != null)
                {
                    collectiveAnim.Add(u.CheckAfterAttacked());
                }
            }

            var collective2 = new AnimationBlockLibrary.ParallelAnimationCollection();
            seq.Add(collective2);

            //死亡ユニットを削除する
            foreach (var sq in squares)
            {
                var u = sq.unit;
                if (u != null && !u.IsCaptainUnit)
                {
                    var anim = u.CheckAfterKilled();
                    if (anim != null)
                    {
                        collective2.Add(anim);
                    }
                }
            }

            // This collection is built with mainLoop.StopAnimation as its condition, and the
            // captains' kill animations are added to it.
            var gameOverCollection = new AnimationBlockLibrary.SequentialAnimationCollectionWithCondition(singletons.mainLoop.StopAnimation);
            seq.Add(gameOverCollection);

            //部隊長ユニットは別ループで処理
            foreach (var sq in squares)
            {
                var u = sq.unit;
                if (u != null && u.IsCaptainUnit)
                {
                    var anim = u.CheckAfterKilled();
                    if (anim != null)
                    {
                        gameOverCollection.Add(anim);

                    }
                }
            }

            return seq;
        }
        #endregion

        /// <summary>
        /// A proposed swap between two square locations. It is compared by value through
        /// SwapMoveComparer.
        /// </summary>
        public struct SwapMove
        {
            public readonly Square.SquareLoc selected;
            public readonly Square.SquareLoc target;
            public SwapMove(Square.SquareLoc selected, Square.SquareLoc target)
            {
                this.selected = selected;
                this.target = target;
            }
            public override string ToString()
            {
                return string.Format("{0} to {1}", selected, target);
            }
        }
        public class SwapMoveComparer : IEqualityComparer<SwapMove>
        {
            public bool Equals(SwapMove x, SwapMove y)
            {
                return x.selected.Equals(y.selected) && x.target.Equals(y.target);
            }

            /// <summary>
            /// Starts from 43 and folds in each location with a multiplier of 7, so the order
            /// matters and (a,b) and (b,a) usually hash differently, matching Equals, which
            /// compares the fields in order.
            /// </summary>
            public int GetHashCode(SwapMove obj)
            {
                var hash = 43;
                hash = hash * 7 + obj.selected.GetHashCode();
                hash = hash * 7 + obj.target.GetHashCode();
                return hash;
            }
        }

        #region Removal_Moves

        /// <summary>
        /// Reset in Init and copied in clones. Nothing in this class sets it to true.
        /// </summary>
        protected bool RemoveAnimDone { get; set; }

        /// <summary>
        /// 隊長ユニット以外のユニット消滅
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock Remove()
        {
            // The logical removal happens at call time, so the square is free before any animation
            // plays. Then the effects are destroyed, the removal animation plays, and
            // RemovePhysical runs last.
            RemoveLogical();

            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();

            seq.Add(RemoveAllStatusEffects());

            seq.Add(RemoveAnim());
            seq.Add(new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                RemovePhysical();

                callback();
            }));

            return seq;
        }

        public virtual void RemoveLogical()
        {
            // Goes through the Square setter, which releases the square only if it still points at
            // this unit.
            Square = null;
        }

        /// <summary>
        /// Empty hook, called as the final step of Remove.
        /// </summary>
        public virtual void RemovePhysical()
        {
        }

        public AnimationBlockLibrary.AnimationBlock DisappearAndAddPush()
        {
            // Unlike Remove, this leaves the square and status effects in place. It only plays the
            // removal animation, and by default a light ball and a push-power gain for the
            // opponent.
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            seq.Add(RemoveAnim());

            var allowedAddingPushPower = true;
            // With no tutorial handler, the flag stays true. If several handlers answer, the last
            // one's value wins, unlike AllowMove, which combines them with a logical AND.
            ExecuteTutorialUnitEvent((handler, eventData) => { allowedAddingPushPower = handler.IsAllowedPushEffect(); });

            if (allowedAddingPushPower)
            {
                seq.Add(KilledLightball());
                seq.Add(AddPushPowerOpponent());
            }

            return seq;
        }

        public AnimationBlockLibrary.AnimationBlock AddPushPowerSelf()
        {
            // Adds one point of front push power for this unit's owner. AddPushPowerOpponent does
            // the same for the other player.
            return Singletons.field.AddFrontPushPower(Owner, 1);
        }

        public AnimationBlockLibrary.AnimationBlock AddPushPowerOpponent()
        {
            return Singletons.field.AddFrontPushPower(Owner.OtherPlayer, 1);
        }

        /// <summary>
        /// アニメーション
        /// </summary>
        protected abstract AnimationBlockLibrary.AnimationBlock RemoveAnim();
        protected abstract AnimationBlockLibrary.AnimationBlock KilledLightball();

        #endregion

        //Status Effect
        #region Status_Effect_Cache
        public List<StatusEffect<Unit>> SubjectOfStatusEffects
        {
            get
            {
                // The status-effect properties query the shared container on each access rather
                // than caching anything on the unit.
                return Singletons.statusEffectContainer.GetAllSubjectOf<Unit>(this);
            }
        }
        public List<StatusEffect<Unit>> VisibleSubjectOfStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.VisibleGetAllSubjectOf(this);
            }
        }


        public List<StatusEffectGeneric> AffectedByStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.GetAllAffectedBy(this);
            }
        }
        public List<StatusEffectGeneric> VisibleAffectedByStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.VisibleGetAllAffectedBy(this);
            }
        }
        #endregion

        #region Unit_Add/Remove/Destroy
        /// <summary>
        /// StatusEffectを追加する。被影響ユニットが内部で紐づけられるので互換性に注意。
        /// 追加に際し、同種で重要度の高い状態異常効果があれば追加は行われない。
        /// </summary>
        /// <param name="s">追加する状態異常効果</param>
        /// <returns>追加できたかどうかと、そのアニメーション</returns>
        public Tuple<bool, AnimationBlockLibrary.AnimationBlock> AddStatusEffect(StatusEffect<Unit> s)
        {
            // Permanent effects are always added, without comparing them to existing effects.
            if (s.IsPermanent)
            {
                return Tuple.Create(true, AddStatusEffectCore(s));
            }

            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();

            // Non-permanent effects act as one slot per SortingOrder. The first non-permanent
            // effect already in that slot is compared with the newcomer.
            var st = SubjectOfStatusEffects.Find((obj) =>
            {
                return !obj.IsPermanent && obj.SortingOrder == s.SortingOrder;
            });
            if (st != null)
            {
                var supStatus = StatusEffectGeneric.DetermineSuperior(st, s);
                if (supStatus == s)//新しい方が上
                {
                    // The old effect's removal is placed before the new effect's addition, so the
                    // two never show together.
                    anim.Add(st.DestroyThis());
                    anim.Add(AddStatusEffectCore(s));
                }
                else//古い方が上 or 同格
                {
                    return Tuple.Create(false, AnimationBlockLibrary.AnimationBlock.EmptyAnimation);
                }
            }
            else
            {
                anim.Add(AddStatusEffectCore(s));
            }
            return Tuple.Create(true, (AnimationBlockLibrary.AnimationBlock)anim);
        }
        /// <summary>
        /// Registers the effect with the container and adds its icons in parallel.
        /// </summary>
        AnimationBlockLibrary.AnimationBlock AddStatusEffectCore(StatusEffect<Unit> s)
        {
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
            anim.Add(Singletons.statusEffectContainer.Add(s));
            anim.Add(AddStatusIcons(s));

            return anim;
        }

        public abstract AnimationBlockLibrary.AnimationBlock AddStatusIcons(StatusEffectGeneric s);
        public abstract AnimationBlockLibrary.AnimationBlock AddStatusIconThis(StatusEffectGeneric s);

        /// <summary>
        /// 状態異常効果を削除する。
        /// </summary>
        /// <param name="s">削除する状態異常効果</param>
        public AnimationBlockLibrary.AnimationBlock RemoveStatusEffect(StatusEffect<Unit> s)
        {
            return Singletons.statusEffectContainer.Remove(s);
        }
        /// <summary>
        /// Destroys only the effects this unit is the subject of, as listed at call time. With
        /// none, it returns an empty parallel collection.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock RemoveAllStatusEffects()
        {
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
            foreach (var se in SubjectOfStatusEffects)
            {
                anim.Add(se.DestroyThis());
            }
            return anim;
        }
        #endregion

        /// <summary>
        /// A hook that returns no animation.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock AfterStatusEffectRecache()
        {
            return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
        }

        /// <summary>
        /// Write-only. It toggles the Collider component on colliderObject, and does nothing when
        /// colliderObject is null.
        /// </summary>
        public bool Interactable
        {
            set
            {
                if (colliderObject != null)
                {
                    colliderObject.GetComponent<Collider>().enabled = value;
                }
            }
        }

        /// <summary>
        /// Tutorial logic on the controller's object implements this interface to veto or observe
        /// unit actions. With no implementer, the callers keep their permissive defaults.
        /// </summary>
        public interface ITutorialUnitEventHandler : IEventSystemHandler
        {
            bool IsInteractable(Unit unit);
            bool AllowMove(Unit unit, Square targetSquare);
            void OnOperationMoveEnd(Unit unit);
            bool AllowPrimeSkill(Unit unit);
            void OnPrimeSkill(CaptainUnit unit);
            bool IsAllowedPushEffect();
        }

        /// <summary>
        /// The event goes to the controller's object with null event data. ExecuteEvents calls
        /// handlers synchronously, which is why the lambdas can write to the caller's locals.
        /// </summary>
        protected void ExecuteTutorialUnitEvent(ExecuteEvents.EventFunction<ITutorialUnitEventHandler> eventFunction)
        {
            ExecuteEvents.Execute<ITutorialUnitEventHandler>(singletons.controller.gameObject, null, eventFunction);
        }

        protected bool SelectedForMove { get; set; }

        /// <summary>
        /// A drag starts only when the controller is waiting for the local player's operation, the
        /// unit belongs to that player, and the tutorial allows it.
        /// </summary>
        public virtual void OperationMoveStart(BaseEventData ed)
        {
            var ted = ed as PointerEventData;

            var tutorialInteractable = true;
            ExecuteTutorialUnitEvent((handler, eventData) => { tutorialInteractable = handler.IsInteractable(this); });

            if (singletons.controller.WaitingForSelfOperation &&
                Owner == singletons.players.SelfPlayer)
            {
                if (tutorialInteractable)
                {
                    // Any running swap slide is cancelled and the unit is snapped to its square
                    // before the grab offsets are measured.
                    StopSwapAnim();

                    // root is the unit minus the hit point, field is the pointer's field point
                    // minus the hit point, and pop is the pointer's field point minus the unit's
                    // field position. Adding pop makes the unit jump under the finger.
                    touchDifferenceRoot = transform.position - ted.pointerPressRaycast.worldPosition;
                    touchDifferenceField = singletons.field.GetMousePositionOnField(ted.pressEventCamera) - ted.pointerPressRaycast.worldPosition;
                    touchDifferencePop = singletons.field.GetMousePositionOnField(ted.pressEventCamera) - singletons.field.GetPositionOnField(transform.position, touchDifferenceField);

                    transform.position += touchDifferencePop;

                    SelectedForMove = true;
                    wasDragSwapped = false;
                    touchEffect.SetActive(true);
                    // Refreshes the captain weapon's attack-area highlight for the start of the
                    // drag.
                    MyCaptainUnit.weapon.HighlightAttackArea(false).Execute();
                }
            }
        }

        protected Vector3 touchDifferenceRoot;
        protected Vector3 touchDifferenceField;
        protected Vector3 touchDifferencePop;
        protected bool wasDragSwapped;
        /// <summary>
        /// Handle of the running swap slide, kept so StopSwapAnim can cancel it.
        /// </summary>
        private Coroutine SwapAnimCoroutine { get; set; }

        public virtual void OperationMoveProgress(BaseEventData ed)
        {
            var ted = ed as PointerEventData;

            if (SelectedForMove && singletons.controller.WaitingForSelfOperation)
            {
                // If the first sampled point is already off the owner's squares, the unit stays
                // where it is.
                var target = transform.position;

                // Walks from the square centre toward the drag target and stops at the first point
                // that is off the field or on a square the owner does not hold, so the unit cannot
                // be dragged across those squares.
                foreach (var vec in Square.transform.position.GetSegmentsTo(DragTargetSquare(DragTarget(ted.pressEventCamera)), 0.1f))//マスの中心から目的地までを0.1で区切った各点
                {
                    var sq = singletons.field.GetNormalSquare(vec);
                    if (sq == null || sq.Owner != Owner)
                    {
                        break;
                    }
                    else
                    {
                        target = vec + offsetFromSquare;
                    }
                }
                transform.position = target;

                // Each pass swaps into one neighbouring square. Because Square changes, the next
                // CheckDrag measures from the new square, so a fast drag can cross several squares
                // in a single frame. The loop ends when the unit stays put or a move is refused.
                while (true)
                {
                    var nsq = CheckDrag(DragTargetSquare(transform.position), true);
                    if (nsq == Square)//変化無
                    {
                        break;
                    }

                    var allowMove = true;
                    ExecuteTutorialUnitEvent((handler, eventData) => { allowMove &= handler.AllowMove(this, nsq); });

                    if (allowMove && nsq != null && nsq.Owner == Owner)
                    {
                        wasDragSwapped = true;
                        // The controller is told about the swap, then the logical swap places this
                        // unit on nsq. Only the displaced unit slides, while this unit stays under
                        // the finger.
                        singletons.controller.RequestSelfOperationSwap(Square.location, nsq.location);
                        var targetUnit = nsq.unit;
                        SwapLogical(this, targetUnit);
                        targetUnit.SwapAnim(dragSwapTime, true).Execute();
                        MyCaptainUnit.weapon.HighlightAttackArea(false).Execute();
                    }
                    else
                    {
                        Debug.Log("CheckDrag returned an illegal value, breaking loop! allowMove: {0}, nsq == null: {1}, nsq.Owner == this.Owner: {2}".Fmt(allowMove, nsq == null, nsq != null && nsq.Owner == Owner));
                        break;//警告表示ができていないので緊急処置
                    }
                }
            }
        }

        public void OperationMoveEnd(BaseEventData ed)
        {
            OperationMoveEndCore(ed, false);
        }
        /// <summary>
        /// Ends the drag only while the controller is still waiting for or finishing the local
        /// operation. It clears the drag state, snaps the unit to its square, notifies the
        /// controller and tutorial, and turns the highlight off.
        /// </summary>
        public virtual void OperationMoveEndCore(BaseEventData ed, bool forced)
        {
            if (SelectedForMove)
            {
                if (singletons.controller.WaitingForSelfOperation || singletons.controller.FinishingForSelfOperation)
                {
                    SelectedForMove = false;
                    wasDragSwapped = false;
                    touchEffect.SetActive(false);
                    UpdateVisiblePosition();
                    singletons.controller.RequestFinishSelfOperationMove();

                    ExecuteTutorialUnitEvent((handler, eventData) => { handler.OnOperationMoveEnd(this); });

                    MyCaptainUnit.weapon.HighlightAttackAreaOff().Execute();
                }
            }
        }

        protected void OnApplicationPause(bool pauseStatus)
        {
            // Unity sends this when the app pauses and resumes. On resume, any drag in progress is
            // ended with no event data.
            if (!pauseStatus)
            {
                OperationMoveEndCore(null, true);
            }
        }

        protected Vector3 DragTarget(Camera camera)
        {
            // Keeps the grab offset as the pointer moves. At the moment the drag starts,
            // P-(P-H)+(U-H)+pop reduces to U+pop, which is exactly the popped position set in
            // OperationMoveStart.
            return singletons.field.GetMousePositionOnField(camera) + -touchDifferenceField + touchDifferenceRoot + touchDifferencePop;
        }
        protected Vector3 DragTargetSquare(Vector3 dragTarget)
        {
            // Removes the unit's offset so the point can be compared with square centres.
            return dragTarget - offsetFromSquare;
        }

        /// <summary>
        /// dragTargetSquareを受け取り、移動先のマスを返す。ずれが小さいときは現在のマス、該当するマスが無いときはnullを返す。
        /// </summary>
        protected Square CheckDrag(Vector3 dragTargetSquare, bool preferDirection)
        {
            Square nSq;

            // The drag direction is measured in the xz plane from +x, signed by z. The square's
            // yaw is added, and the result is wrapped into the range 0 to 360 degrees.
            var dPos = dragTargetSquare - Square.transform.position;
            var angleOfDPos = Mathf.Acos(dPos.x / dPos.magnitude) * Mathf.Sign(dPos.z);//x軸方向を0とし、z軸方向を正とする
            var radOfDPos = angleOfDPos + Square.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
            var degOfDPos = radOfDPos * Mathf.Rad2Deg;
            while (degOfDPos < 0)
            {
                degOfDPos += 360;
            }
            while (degOfDPos >= 360)
            {
                degOfDPos -= 360;
            }//以上degOfDPosの計算

            // The four corner directions split the square into sectors. For a square of width 2
            // and height 1: r is about 1.118, and the corners lie at about 26.6, 153.4, 206.6 and
            // 333.4 degrees.
            var r = Mathf.Sqrt(Mathf.Pow(Square.Width(singletons), 2) + Mathf.Pow(Square.Height(singletons), 2)) / 2;//対角線の長さの半分
            var rightHandAngle = Mathf.Acos(Square.Width(singletons) / 2 / r) * Mathf.Rad2Deg;
            var leftHandAngle = Mathf.Acos(-1 * (Square.Width(singletons) / 2) / r) * Mathf.Rad2Deg;
            var leftHandAngle2 = rightHandAngle + 180;
            var rightHandAngle2 = leftHandAngle + 180;

            float totalLengthOfSquare;
            #region ドラッグ方向におけるマスの中心から辺までの長さ
            // Sectors facing the width edges use the distance from the centre to those edges,
            // (W/2)/|cos θ|. The others use (H/2)/|sin θ|. Straight along +x on a square of width
            // 2, the distance is 1.
            if (
                            degOfDPos < rightHandAngle ||
                            (degOfDPos >= leftHandAngle && degOfDPos < leftHandAngle2) ||
                            degOfDPos > rightHandAngle2)
            {
                totalLengthOfSquare = Mathf.Abs(Square.Width(singletons) / 2 / Mathf.Cos(radOfDPos));
            }
            else
            {
                totalLengthOfSquare = Mathf.Abs(Square.Height(singletons) / 2 / Mathf.Cos(radOfDPos - Mathf.PI / 2));
            }
            #endregion
            // The unit stays on its square until the drag exceeds dragSensitivity times that edge
            // distance. For example, with sensitivity 0.5 and the width-2 square above, that is
            // 0.5 units along x.
            if (dPos.magnitude < totalLengthOfSquare * dragSensitivity)
            {
                nSq = Square;
            }
            else
            {
                var sq = singletons.field.GetNormalSquare(dragTargetSquare);
                // With preferDirection, or while the point is still inside the current square, the
                // neighbour is chosen by sector: +x sector to x+1, next sector to y+1, and so on.
                // Otherwise the square under the point is used directly. OperationMoveProgress
                // always prefers direction.
                if (preferDirection || sq == Square)
                {
                    if (degOfDPos < rightHandAngle || degOfDPos >= rightHandAngle2)
                    {
                        nSq = singletons.field.GetNormalSquare(Square.location.x + 1, Square.location.y);
                    }
                    else if (degOfDPos >= rightHandAngle && degOfDPos < leftHandAngle)
                    {
                        nSq = singletons.field.GetNormalSquare(Square.location.x, Square.location.y + 1);
                    }
                    else if (degOfDPos >= leftHandAngle && degOfDPos < leftHandAngle2)
                    {
                        nSq = singletons.field.GetNormalSquare(Square.location.x - 1, Square.location.y);
                    }
                    else if (degOfDPos >= leftHandAngle2 && degOfDPos < rightHandAngle2)
                    {
                        nSq = singletons.field.GetNormalSquare(Square.location.x, Square.location.y - 1);
                    }
                    else
                    {
                        nSq = null;
                    }
                }
                else
                {
                    nSq = sq;
                }
            }
            return nSq;
        }

        protected AnimationBlockLibrary.AnimationBlock SwapAnim(float swapTime, bool isDragSwap)
        {
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();

            // The destination is captured when the animation is built, which Swap arranges to be
            // after SwapLogical, so it is the unit's new square.
            var sq = Square;
            anim.Add(new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                StopSwapAnim();
                // The handle is cleared before completion is signalled, so StopSwapAnim does not
                // act on a slide that has already finished.
                Action delegation = () => {
                    SwapAnimCoroutine = null;
                    callback();
                };
                SwapAnimCoroutine = StartCoroutine(MoveToCR(sq.transform.position + offsetFromSquare, swapTime, transform, null, delegation));//SEと同期を取る必要はない
            }));

            anim.Add(() =>
            {
                if (isDragSwap)
                {
                    dragSwapAudio.Play();
                }
                else
                {
                    operationSwapAudio.Play();
                }
            });

            return anim;
        }
        public void StopSwapAnim()
        {
            // Cancelling snaps the unit to its current Square, so an interrupted slide never
            // leaves it between squares.
            if (SwapAnimCoroutine != null)
            {
                StopCoroutine(SwapAnimCoroutine);
                SwapAnimCoroutine = null;
                UpdateVisiblePosition();
            }
        }

        /// <summary>
        /// Same sound as SwapAnim, but the unit jumps straight to the square captured at build
        /// time.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock SwapAnimInstant(bool isDragSwap)
        {
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();

            var sq = Square;
            anim.Add(() =>
            {
                UpdateVisiblePosition(sq);
            });

            anim.Add(() => //SEの共通化
            {
                if (isDragSwap)
                {
                    dragSwapAudio.Play();
                }
                else
                {
                    operationSwapAudio.Play();
                }
            });

            return anim;
        }

        public static void SwapLogical(Field field, Square.SquareLoc selected, Square.SquareLoc target)
        {
            // Units are looked up on either normal or spawn squares, so reinforcements can be
            // swapped too.
            var a = field.GetNormalOrSpawnSquare(selected).unit;
            var b = field.GetNormalOrSpawnSquare(target).unit;

            SwapLogical(a, b);
        }
        public static void SwapLogical(Unit a, Unit b)
        {
            // Worked through with a on square A and b on square B: b.Square = A clears B and sets
            // A to b. Then a.Square = B leaves A alone, because A now points at b, and sets B to
            // a.
            var temp = b.Square;
            b.Square = a.Square;
            a.Square = temp;
        }
        public static AnimationBlockLibrary.AnimationBlock Swap(Field field, Square.SquareLoc selected, Square.SquareLoc target, float swapTime, bool isDragSwap)
        {
            var a = field.GetNormalOrSpawnSquare(selected).unit;
            var b = field.GetNormalOrSpawnSquare(target).unit;

            return Swap(a, b, swapTime, isDragSwap);
        }
        public static AnimationBlockLibrary.AnimationBlock Swap(Unit a, Unit b, float swapTime, bool isDragSwap)
        {
            // The logical swap must run before the SwapAnim calls, because each captures its
            // unit's square when built. The two slides then play in parallel.
            SwapLogical(a, b);

            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();

            anim.Add(a.SwapAnim(swapTime, isDragSwap));
            anim.Add(b.SwapAnim(swapTime, isDragSwap));

            return anim;
        }
        public static AnimationBlockLibrary.AnimationBlock SwapInstant(Field field, Square.SquareLoc selected, Square.SquareLoc target, bool isDragSwap)
        {
            var a = field.GetNormalOrSpawnSquare(selected).unit;
            var b = field.GetNormalOrSpawnSquare(target).unit;

            return SwapInstant(a, b, isDragSwap);
        }

        public static AnimationBlockLibrary.AnimationBlock SwapInstant(Unit a, Unit b, bool isDragSwap)
        {
            // Same order as Swap: the squares are exchanged first, so each instant snap captures
            // its unit's new square.
            SwapLogical(a, b);

            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();

            anim.Add(a.SwapAnimInstant(isDragSwap));
            anim.Add(b.SwapAnimInstant(isDragSwap));

            return anim;
        }
    }
}
