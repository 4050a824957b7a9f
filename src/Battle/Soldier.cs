/*
 * Soldier is a pooled unit. Create takes an instance from the pool handler's SoldierPool or builds
 * one from the factory, and RemoveLogical puts it back. Most behaviour is returned as animation
 * blocks (sequential collections of callbacks), so flag changes made inside those blocks happen
 * only when the block is executed. Being hit, losing the captain or retreating all set markedKill,
 * which HasBeenKilled reports. The kill, remove and retreat animations check and set KillAnimDone
 * and RemoveAnimDone, so a later animation can skip its effects and just call back.
 */
using UnityEngine;
using System;
using AnimationBlockLibrary;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Battle.StatusEffects;

namespace Belretec.Battle
{
    public class Soldier : Unit
    {

        /// <summary>
        /// Takes the soldier at index 0 and removes it from the pool, or makes a new one when the
        /// pool is empty. Neither path initializes it; the caller still has to run Init.
        /// </summary>
        public static Soldier Create(PoolHandler poolHandler)
        {
            Soldier soldier = null;

            if (poolHandler.SoldierPool.Count > 0)
            {
                soldier = poolHandler.SoldierPool[0];
                poolHandler.SoldierPool.RemoveAt(0);
            }
            else
            {
                var factory = Factories.Instance.factory;
                soldier = factory.Soldier();
            }

            return soldier;
        }

        /// <summary>
        /// Appends to the end of the pool while Create takes from the front, so soldiers are reused
        /// in the order they were returned.
        /// </summary>
        public void ReturnToPool(PoolHandler poolHandler) => poolHandler.SoldierPool.Add(this);

        /// <summary>
        /// Set by the attack response, OnCaptainKilled and Retreat, cleared by Init and copied by
        /// LogicalCloneInit; HasBeenKilled returns it.
        /// </summary>
        [SerializeField] bool markedKill;

        /// <summary>
        /// Per-square duration: RetreatAnim multiplies it by the number of squares to cover.
        /// </summary>
        [SerializeField] protected float retreatMoveTime = -1;
        [SerializeField] protected float retreatRotateTime = -1;

        /// <summary>
        /// Finds the captain in the owner's camp whose color matches this soldier's Color.
        /// </summary>
        public override CaptainUnit MyCaptainUnit => Owner.camp.GetCaptain(Color).Unit;

        public UnitBase unitBase;

        /// <summary>
        /// markedKill is cleared as soon as Init is called, but KillAnimDone and the material color
        /// change only when the returned collection runs, after the base init block.
        /// </summary>
        public AnimationBlock Init(
            Singletons singletons, 
            Square square, 
            Player owner, 
            bool randomColor
            )
        {
            var animCollection = new SequentialAnimationCollection();

            animCollection.Add(base.Init(singletons, square, owner, randomColor));

            animCollection.Add(() =>
            {
                KillAnimDone = false;
            });

            animCollection.Add(() => 
            {
                // The opponent tint is used whenever the owner is not the self player.
                ChangeMaterialColor(Owner != Singletons.players.SelfPlayer);
            });
            
            markedKill = false;

            return animCollection;
        }



        /// <summary>
        /// Reads the renderer's current property block, overrides only "_Color" and writes it back,
        /// so other per-renderer properties are kept and no material instance is created. The
        /// UnitBase cast expects the SimpleBase that CreateBase makes.
        /// </summary>
        public void ChangeMaterialColor(bool isOpponentColor)
        {
            var materialProperyBlock = new MaterialPropertyBlock();
            UnitBody.personRenderer.GetPropertyBlock(materialProperyBlock);

            Color color = Factories.Instance.colors.GetSoldierColor(isOpponentColor);

            materialProperyBlock.SetColor("_Color", color);

            UnitBody.personRenderer.SetPropertyBlock(materialProperyBlock);
            
            (UnitBase as SimpleUnitBase).SetIsSelf(!isOpponentColor);
        }

        /// <summary>
        /// Copying both flags makes the clone report the same HasBeenKilled and skip a death
        /// animation the source has already played. source must be a Soldier.
        /// </summary>
        public override void LogicalCloneInit(Unit source, LogicalClone.LogicalCloneManager cm)
        {
            base.LogicalCloneInit(source, cm);
            markedKill = (source as Soldier).markedKill;
            KillAnimDone = (source as Soldier).KillAnimDone;
        }

        /// <summary>
        /// Both the base and the body get the material for the new color.
        /// </summary>
        public override void UpdateVisibleColor(UnitColor color)
        {
            base.UpdateVisibleColor(color);
            UnitBase.SetColorMaterial(color);
            unitBody.SetColorMaterial(Factories.Instance.colors.soldierPersonMaterial.Get(color));
        }

        public override UnitBase UnitBase { get => unitBase; }

        protected override void CreateBase()
        {
            var factory = Factories.Instance.factory;
            unitBase = factory.SimpleBase();
        }

        public SoldierBody unitBody;
        public override UnitBody UnitBody { get => unitBody; }

        /// <summary>
        /// The body is made only when the block runs, so unitBody stays null until then, and
        /// InitBody's block has to run after this one.
        /// </summary>
        protected override AnimationBlock CreateBody() => new SingleAnimation(() =>
        {
            var factory = Factories.Instance.factory;
            unitBody = factory.SoldierBody();
        });

        protected override AnimationBlock InitBody()
        {
            // Owner is read when the block is built, so the self check uses that owner even if
            // Owner changes before the block runs.
            var o = Owner;
            return new SingleAnimation(() => 
            {
                unitBody.Init(o == Singletons.players.SelfPlayer);
                unitBody.DefaultPose = SoldierBody.Pose.Idle;
                unitBody.CurrentPose = unitBody.DefaultPose;      
            });
        }
        
        /// <summary>
        /// onFrontLine is ignored; the soldier always goes back to DefaultPose, which InitBody sets
        /// to Idle.
        /// </summary>
        public override void SetToDefaultPose(bool onFrontLine)
        {
            unitBody.CurrentPose = unitBody.DefaultPose;
            UpdatePose();
        }
        

        /// <summary>
        /// RemoveAnimDone is set first so later remove and kill animations do nothing. With a live
        /// captain, a lightball is spawned on the soldier and the soldier is hidden after its birth
        /// event. The ball waits for the LightballFly state, flies to the captain, and then the
        /// captain's burst and the charge animation play before the ball is destroyed. With a dead
        /// captain the soldier is only hidden.
        /// </summary>
        public override AnimationBlock ChargeCaptain()
        {
            var c = Owner.camp.GetCaptain(this.Color);

            var animCollection = new SequentialAnimationCollection();

            animCollection.Add(() =>
            {
                RemoveAnimDone = true;
            });


            AnimationBlock burstAnim;
            if(!c.IsDead)
            {
                // ChargeSkill is called now, while the collection is built, and only its animation
                // is queued to play after the burst.
                burstAnim =  c.ChargeSkill(1);
                // The steps below share this variable, so they rely on the first step having
                // assigned it.
                Lightball lightball = null;
                var color = Color;
                animCollection.Add((Action callback) =>
                {
                    lightball = Factories.Instance.factory.Lightball(color);
                    lightball.transform.SetParent(transform);
                    lightball.transform.localPosition = Vector3.zero;
                    lightball.transform.localRotation = Quaternion.identity;
                    lightball.animator.AddAnimationEventOneTimeListener(callback);
                    lightball.TriggerBirth();
                });

                animCollection.Add(() =>
                {
                    Visible = false;
                });


                animCollection.Add((Action callback) =>
                {
                    lightball.animator.AddStateEnterOneTimeListener("LightballFly", callback);
                });

                animCollection.Add((Action callback) =>
                {
                    lightball.FlyTo(c.Unit.transform.position, callback);
                });
                animCollection.Add(c.Unit.LightBallBurst());
                animCollection.Add(burstAnim);
                animCollection.Add(() => GameObject.Destroy(lightball.gameObject));
            }
            else
            {
                animCollection.Add(() => Visible = false);
            }

            return animCollection;
        }

        /// <summary>
        /// Soldiers add nothing to the shared forward-move logic.
        /// </summary>
        public override MoveRequest RequestMoveForward(bool skipCaptains, bool pushMove, bool ignoreSquareOwnership)
        {
            return RequestMoveForwardCore(skipCaptains, pushMove, ignoreSquareOwnership);
        }

        /// <summary>
        /// The default case leaves the current pose as it is, but UpdatePose still runs.
        /// </summary>
        protected override void SetToMovingPose(MovingPoseType poseType)
        {
            switch (poseType)
            {
                case MovingPoseType.Normal:
                    unitBody.CurrentPose = SoldierBody.Pose.Run;
                    break;

                case MovingPoseType.PushForward:
                    unitBody.CurrentPose = SoldierBody.Pose.PushForward;
                    break;

                case MovingPoseType.PushBackward:
                    unitBody.CurrentPose = SoldierBody.Pose.PushBackward;
                    break;

                case MovingPoseType.Entry:
                    unitBody.CurrentPose = SoldierBody.Pose.Walk;
                    break;

                case MovingPoseType.Retreat:
                    unitBody.CurrentPose = SoldierBody.Pose.RunAway;
                    break;

                default:
                    break;
            }

            UpdatePose();
        }

        public override void StopMovingPose(bool onFrontLine)
        {
            SetToDefaultPose(onFrontLine);
        }

        /// <summary>
        /// Unless ignoreDamageReduction is set, an invulnerable soldier gets a response that does
        /// nothing. Otherwise any hit kills it. The response's outer function marks the kill and
        /// builds the disappear animation, and the inner function it returns wraps that animation
        /// in KillAnim.
        /// </summary>
        public override AttackedResponse Attacked(int damage, Func<int, AnimationBlock> drainAction = null, bool ignoreDamageReduction = false)
        {
            if(!ignoreDamageReduction && IsInvulnerable())
            {
                return AttackedWhenInvulnerable();
            }

            return new AttackedResponse(() =>
            {
                markedKill = true;
                IsPendingCheckAfterKilled = true;

                var disappearAnim = DisappearAndAddPush();

                return () =>
                {
                    return KillAnim(disappearAnim);
                };
            });
        }

        /// <summary>
        /// Same two-stage shape as a normal hit but sets no flag, so HasBeenKilled stays false.
        /// </summary>
        protected AttackedResponse AttackedWhenInvulnerable()
        {
            return new AttackedResponse(() =>
            {
                return () =>
                {
                    return AnimationBlock.EmptyAnimation;
                };
            });
        }

        protected override AnimationBlock CheckAfterAttackedCore() => AnimationBlock.EmptyAnimation;

        /// <summary>
        /// A killed soldier's only follow-up is losing its status effects.
        /// </summary>
        protected override AnimationBlock CheckAfterKilledCore()
        {
            var animCollection = new SequentialAnimationCollection();
            animCollection.Add(RemoveAllStatusEffects());
            return animCollection;
        }

        public override bool HasBeenKilled => markedKill;

        /// <summary>
        /// Set when the death animation first plays, reset by Init and copied to logical clones.
        /// </summary>
        protected bool KillAnimDone { get; set; }

        /// <summary>
        /// The guard is checked when the block executes, not when it is built. First run: Death
        /// pose, wait for the body's animation event, then disappearAnim. If removal or a kill
        /// animation already happened, it completes at once and disappearAnim never runs.
        /// </summary>
        protected AnimationBlock KillAnim(AnimationBlock disappearAnim)
        {
            return new SingleAnimation(callback =>
            {
                if (!RemoveAnimDone && !KillAnimDone)
                {
                    KillAnimDone = true;

                    var animCollection = new SequentialAnimationCollection();
                        animCollection.Add(new SingleAnimation(callback2 =>
                        {
                            unitBody.EnterPoseAnim(SoldierBody.Pose.Death).Execute(callback2);
                        }));

                        animCollection.Add(new SingleAnimation(callback2 =>
                        {
                            unitBody.AddAnimationEventOneTimeListener(callback2);
                        }));

                        animCollection.Add(disappearAnim);

                        animCollection.Execute(callback);
                }
                else
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Spawns the owner-side dead effect at the soldier's position and rotation. The soldier is
        /// hidden and the block completes on the effect's animation event. If RemoveAnimDone is
        /// already set, it completes at once.
        /// </summary>
        protected override AnimationBlock RemoveAnim()
        {
            var isSelf = Owner == Singletons.players.SelfPlayer;
            return new SingleAnimation(callback =>
            {
                if (!RemoveAnimDone)
                {
                    RemoveAnimDone = true;

                    var deadEffect = UnityEngine.Object.Instantiate(Factories.Instance.colors.soldierUnitDeadEffects.Get(isSelf));
                    deadEffect.transform.position = transform.position;
                    deadEffect.transform.rotation = transform.rotation;

                    deadEffect.AddAnimationEventOneTimeListener(() =>
                    {
                        Visible = false;
                        callback();
                    });
                }
                else
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Returned to the pool after base removal; the object stays active until RemovePhysical.
        /// </summary>
        public override void RemoveLogical()
        {
            base.RemoveLogical();
            ReturnToPool(Singletons.poolHandler);
        }

        public override void RemovePhysical()
        {
            base.RemovePhysical();
            // Deactivated rather than destroyed so the pooled instance can be reused.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Marks the kill immediately and plays the disappear and status-removal steps without the
        /// death pose or KillAnim.
        /// </summary>
        public AnimationBlock OnCaptainKilled()
        {
            markedKill = true;

            var animCollection = new SequentialAnimationCollection();
            animCollection.Add(DisappearAndAddPush());
            animCollection.Add(CheckAfterKilledCore());
            return animCollection;
        }

        /// <summary>
        /// Counts as a kill for HasBeenKilled even though the soldier walks off the field.
        /// </summary>
        public AnimationBlock Retreat()
        {
            markedKill = true;

            var animCollection = new SequentialAnimationCollection();
            animCollection.Add(RemoveAllStatusEffects());
            animCollection.Add(RetreatAnim());
            return animCollection;
        }

        /// <summary>
        /// squareCount is the distance to the owner's back edge. For the left player at y = 2 it is
        /// 3; for the other player with Height 6 and y = 2 it is 4. The destination is computed
        /// when the block runs, squareCount squares back along the soldier's facing. The soldier is
        /// hidden once it leaves the visible area.
        /// </summary>
        AnimationBlock RetreatAnim()
        {
            int squareCount;

            if (Owner == Singletons.players.LeftPlayer)
            {
                squareCount = Square.location.y + 1;
            }
            else
            {
                squareCount = Singletons.field.Height - Square.location.y;
            }

            var result = new SequentialAnimationCollection();
            result.Add(() =>
            {
                RemoveAnimDone = true;
            });

            result.Add(() =>
            {
                UnitBase.gameObject.SetActive(false);
            });

            // dest is captured by the closures, so the move step sees the value the earlier step
            // wrote, not this initial zero vector.
            var delta = new Vector3();
            var dest = delta;

            result.Add(() => 
            {
                dest = transform.position - transform.rotation * (squareCount * new Vector3(0, 0, Square.Height(Singletons))); 
            });
            result.Add(() => SetToMovingPose(MovingPoseType.Retreat));
            result.Add(callback => 
            {
                // Duration scales with distance; for example, 3 squares at a retreatMoveTime of
                // 0.5 gives 1.5.
                StartCoroutine(MoveToCR(dest + offsetFromSquare, squareCount * retreatMoveTime, transform,currentPosition =>
                {
                    if (Visible && !Singletons.field.IsInVisibleArea(currentPosition))
                    {
                        Visible = false;
                    }
                }, callback));
            });

            return result;
        }

        /// <summary>
        /// A self soldier's ball flies to the opponent's push-power destination and an opponent
        /// soldier's to the self one. The block completes on arrival, but the ball is destroyed
        /// only when the "SelfDeathSoldierFly" pose finishes, so it can outlive the block.
        /// </summary>
        protected override AnimationBlock KilledLightball()
        {
            var isSelf = Owner == Singletons.players.SelfPlayer;

            var result = new SequentialAnimationCollection();
            Lightball lightball = null;
            result.Add(callback =>
            {
                lightball = UnityEngine.Object.Instantiate(Factories.Instance.colors.soldierDeadLightballEffects.Get(isSelf));
                lightball.transform.position = transform.position;
                lightball.transform.rotation = transform.rotation;

                lightball.animator.AddAnimationEventOneTimeListener(callback);
                lightball.TriggerBirth();
            });

            result.Add(
                (callback) =>
                {
                    var dest = isSelf ? Singletons.pushPowerCounter.OpponentLightballDestination()
                                      : Singletons.pushPowerCounter.SelfLightballDestination();

                    lightball.FlyTo(dest.position, () =>
                    {
                        callback();
                    });

                    lightball.animator.AddPoseFinishOneTimeListener(
                        "SelfDeathSoldierFly", 
                        () => GameObject.Destroy(lightball.gameObject));
                }
            );

            return result;
        }

        /// <summary>
        /// Soldiers show no status icons; both icon methods return an empty animation.
        /// </summary>
        public override AnimationBlock AddStatusIcons(StatusEffects.StatusEffectGeneric s)
        {
            return AnimationBlock.EmptyAnimation;
        }

        public override AnimationBlock AddStatusIconThis(StatusEffects.StatusEffectGeneric s)
        {
            return AnimationBlock.EmptyAnimation;
        }


    }
}
