/*
 * Base class for a captain's weapon. Subclasses supply a raw attack shape, classify the squares it
 * covers and build the attack animation. This class positions the shape, runs the attack and
 * manages the area highlight and target markers. Attack and HighlightAttackArea compute targets
 * from the captain's current square and side, then return animation blocks whose steps borrow a
 * highlight from the Factories highlight cache and later return it. currentHighlight and
 * currentHighlightType are shared by these steps and record which pool the held highlight came
 * from. Weapons are created asynchronously from a prefab path looked up by weapon type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Collections;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Battle.LogicalClone;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;

namespace Belretec.Battle
{
    public abstract class Weapon : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<Weapon>
    {
        /// <summary>
        /// Owning unit. Singletons, Field, the pivot square and the attack side all come from it,
        /// so it must be set before any other member is used.
        /// </summary>
        public CaptainUnit captainUnit;

        /// <summary>
        /// Whether Attack draws target markers; HighlightAttackArea takes its own flag instead.
        /// </summary>
        [SerializeField] bool showTargetMarkersOnAttack;

        /// <summary>
        /// Which pool currentHighlight was borrowed from. None means nothing is held, even if
        /// currentHighlight still refers to an earlier object.
        /// </summary>
        private CurrentHighlightType currentHighlightType = CurrentHighlightType.None;
        private AreaHighlight currentHighlight;
        /// <summary>
        /// Marker objects created for the current highlight; ClearTargets destroys all of them.
        /// </summary>
        public List<GameObject> targetMarkers = new List<GameObject>();

        protected abstract Shape GetRawShape();
        /// <summary>
        /// Receives the shape already rotated and shifted to board locations.
        /// </summary>
        protected abstract Target GetTarget(Shape adjustedShape);
        protected abstract AnimationBlockLibrary.AnimationBlock AttackAnim(Dictionary<Unit, AnimationBlockLibrary.AnimationBlock> unitAnims, Target target);
        public abstract WeaponType GetWeaponType();

        public Singletons Singletons
        {
            get { return captainUnit.Singletons; }
        }

        protected Field Field
        {
            get { return Singletons.field; }
        }

        /// <summary>
        /// Registers this clone as the counterpart of source and copies the captain reference
        /// unchanged. UpdateLogicalCloneReferences then passes that reference by ref so the manager
        /// can replace it.
        /// </summary>
        public void LogicalCloneInit(Weapon source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);

            captainUnit = source.captainUnit;
        }

        public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref captainUnit);
        }

        // (0, 0) shifted shape
        public ICollection<Square.SquareLoc> GetRawShapeSquares()
        {
            var ret = new List<Square.SquareLoc>();

            foreach (var line in GetRawShape().shape) {
                foreach (var l in line) {
                    ret.Add(l);
                }
            }

            return ret;
        }

        /// <summary>
        /// Checks only the valid targets, so killed or unattackable captains do not count.
        /// </summary>
        protected static bool CheckTargetHasDyingCaptain(Target target)
        {
            foreach (var t in target.ValidTargets()) {
                if (t.IsCaptainUnit && t.AsCaptainUnit.captain.IsDying) {
                    return true;
                }
            }

            return false;
        }

        public AnimationBlockLibrary.AnimationBlock Attack()
        {
            // Example: raw offset (-1,2) with the captain at (4,3) becomes (3,5) for the left
            // player. For the other side it is negated to (1,-2) and shifted to (5,1).
            var newPivot = captainUnit.Square.location;
            var adjustedShape = Shape.RotateAndShift(GetRawShape(), newPivot, captainUnit.Owner != Singletons.players.LeftPlayer);
            var target = GetTarget(adjustedShape);
            // Targets are fixed here, when the block is built, not when it later runs.
            var validTargets = target.ValidTargets();

            if (Singletons.battleAnalyzer != null) {
                Singletons.battleAnalyzer.RegisterAttack(captainUnit.captain, captainUnit.Square, validTargets);
            }

            var parallel = new AnimationBlockLibrary.SequentialAnimationCollection();

            // With nothing to hit, the miss highlight is shown and a miss popup plays beside the
            // nameplate instead of damage.
            if (validTargets.Count == 0) {
                var hit = captainUnit.Square;

                parallel.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                    HighlightAttackAreaCoreForMiss(captainUnit.transform.position.ToXZVector2(), hit);
                }));

                var parallel1 = new AnimationBlockLibrary.ParallelAnimationCollection();
                parallel.Add(parallel1);

                parallel1.Add(captainUnit.ShowNameplate());
                parallel1.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                    // The popup returns to its cache only after OpenPopup has finished, right
                    // after this step reports completion.
                    var popupCache = OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.missPopup;
                    var popup = popupCache.Get();
                    popup.OpenPopup(captainUnit.transform.position).Execute(() => {
                        callback();
                        popupCache.Release(popup);
                    });
                }));
            }
            else {
                var hit = captainUnit.Square;

                parallel.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                    HighlightAttackAreaCore(validTargets, hit, showTargetMarkersOnAttack);
                }));

                var parallel1 = new AnimationBlockLibrary.ParallelAnimationCollection();
                parallel.Add(parallel1);

                parallel1.Add(captainUnit.ShowNameplate());
                // BatchAttacked receives the damage function and an animation factory. The unit
                // animations it supplies are passed to the subclass's AttackAnim along with the
                // target built above.
                parallel1.Add(Unit.BatchAttacked(Singletons, captainUnit.Owner, validTargets, 
                    u => captainUnit.captain.DoAttackDamage(u, false), 
                    unitAnims => AttackAnim(unitAnims, target)));
            }

            // Both branches end by removing the markers and returning the highlight.
            parallel.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                HighlightAttackAreaOffCore();
            }));

            return parallel;
        }

        /// <summary>
        /// Computes targets immediately, like Attack, but the returned block only shows the
        /// highlight. Pair it with HighlightAttackAreaOff to return the highlight.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock HighlightAttackArea(bool showTargetMarkers = true)
        {
            var hit = captainUnit.Square;
            var newPivot = captainUnit.Square.location;
            var adjustedShape = Shape.RotateAndShift(GetRawShape(), newPivot, captainUnit.Owner != Singletons.players.LeftPlayer);
            var target = GetTarget(adjustedShape);
            var validTargets = target.ValidTargets();

            return new AnimationBlockLibrary.SingleAnimation(() => {
                HighlightAttackAreaCore(validTargets, hit, showTargetMarkers);
            });
        }

        protected void HighlightAttackAreaCore(ICollection<Unit> targets, Square centerSquare, bool showTargetMarkers)
        {
            // When a normal highlight is already held, it is reused and only its markers are
            // cleared. Otherwise any miss highlight is returned first, so one weapon never holds
            // two.
            if (currentHighlightType == CurrentHighlightType.Normal) {
                ClearTargets();
            }
            else {
                HighlightAttackAreaOffCore();

                currentHighlight = OneSceneSingletonMonoBehaviour<Factories>.Instance.highlightCache.UseAreaHighlight(this);
                currentHighlightType = CurrentHighlightType.Normal;
            }

            currentHighlight.Init(Singletons);
            // Placed at the centre square's position with the captain's rotation, so the highlight
            // turns with the captain's facing.
            Field.HighlightArea(currentHighlight, centerSquare.transform.position, captainUnit.transform.rotation);
            currentHighlight.SetEnabledCells();

            if (showTargetMarkers) {
                foreach (var target in targets) {
                    ShowTargetMarker(target);
                    ShowTargetArea(target);
                }
            }
        }

        protected virtual void ShowTargetMarker(Unit target)
        {
            var marker = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.TargetMarker();
            marker.transform.position = target.transform.position;
            marker.transform.rotation = target.transform.rotation;

            targetMarkers.Add(marker);
        }

        protected virtual void ShowTargetArea(Unit target)
        {
            var marker = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.AreaMarker();
            Field.HighlightArea(marker, target.transform.position, target.transform.rotation);

            targetMarkers.Add(marker.gameObject);
        }

        /// <summary>
        /// Same flow as HighlightAttackAreaCore, but it uses the miss pool and draws no markers.
        /// </summary>
        protected void HighlightAttackAreaCoreForMiss(Vector2 position, Square centerSquare)
        {
            if (currentHighlightType == CurrentHighlightType.Miss) {
                ClearTargets();
            }
            else {
                HighlightAttackAreaOffCore();

                currentHighlight = OneSceneSingletonMonoBehaviour<Factories>.Instance.highlightCache.UseAreaHighlightForMiss(this);
                currentHighlightType = CurrentHighlightType.Miss;
            }

            currentHighlight.Init(Singletons);
            Field.HighlightArea(currentHighlight, centerSquare.transform.position, captainUnit.transform.rotation);
            currentHighlight.SetEnabledCells();
        }

        public AnimationBlockLibrary.AnimationBlock HighlightAttackAreaOff()
        {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                HighlightAttackAreaOffCore();
            });
        }

        /// <summary>
        /// Markers are destroyed, not pooled; with an empty list this does nothing.
        /// </summary>
        protected void ClearTargets()
        {
            for (var i = 0; i < targetMarkers.Count; ++ i) {
                Destroy(targetMarkers[i]);
            }

            targetMarkers.Clear();
        }

        /// <summary>
        /// Gives the held highlight back to the pool it came from. The type is reset to None so the
        /// next highlight call borrows again instead of reusing the old object.
        /// </summary>
        protected void HighlightAttackAreaOffCore()
        {
            ClearTargets();

            if (currentHighlight != null) {
                if (currentHighlightType == CurrentHighlightType.Normal) {
                    OneSceneSingletonMonoBehaviour<Factories>.Instance.highlightCache.FinishUsingAreaHighlight(this, currentHighlight);
                }
                else if (currentHighlightType == CurrentHighlightType.Miss) {
                    OneSceneSingletonMonoBehaviour<Factories>.Instance.highlightCache.FinishUsingAreaHighlightForMiss(this, currentHighlight);
                }

                currentHighlightType = CurrentHighlightType.None;
            }
        }

        /// <summary>
        /// Returns the loader's coroutine, which the caller must run. The callback receives a new
        /// Weapon instance only when the prefab loads, and is not called otherwise.
        /// </summary>
        public static IEnumerator CreateCR(WeaponType type, Action<Weapon> callback)
        {
            return OneSceneSingletonMonoBehaviour<AssetDownloadManager>.Instance.LoadAsync<GameObject>(GetPrefabPath(type), prefab => {
                if (prefab.IsDefined) {
                    var instance = Instantiate(prefab.Value.GetComponent<Weapon>());
                    callback.Invoke(instance);
                }
            });
        }

        public static string GetPrefabPath(WeaponType type)
        {
            // Looks up the weapon data by the enum's integer value and reads its prefab path.
            return BaseStorage<WeaponStorage, WeaponData>.Instance.GetDataById((int)type).Value.PrefabPath;
        }

        /// <summary>
        /// Attack area as ordered groups of squares. Subclasses can use the group order as the hit
        /// order, and each group holds no duplicate square.
        /// </summary>
        protected class Shape
        {
            public List<LinkedHashSet<Square.SquareLoc>> shape; // in SquareLoc

            public static Shape RotateAndShift(Shape shape, Square.SquareLoc newPivot, bool rotateNeeded)
            {
                var ret = new Shape();
                ret.shape = new List<LinkedHashSet<Square.SquareLoc>>();

                foreach (var line in shape.shape) {
                    var newLine = new LinkedHashSet<Square.SquareLoc>();
                    ret.shape.Add(newLine);

                    foreach (var l in line) {
                        // Rotation is a half turn about the pivot: (x, y) becomes (-x, -y) before
                        // the shift. Group order and square order are kept.
                        var newL = rotateNeeded ? new Square.SquareLoc(-1 * l.x, -1 * l.y) : l;
                        var afterRotateAndShift = new Square.SquareLoc(newL.x + newPivot.x, newL.y + newPivot.y);
                        
                        newLine.Add(afterRotateAndShift);
                    }
                }

                return ret;
            }
        }

        protected abstract class Target
        {
            public abstract ICollection<Unit> ValidTargets();
        }

        private enum CurrentHighlightType
        {
            None,
            Normal,
            Miss,
        }
    }
}
