/*
 * Models one board square: its grid location, owning player, occupying unit, and forward and
 * backward squares whose direction depends on the owner. Init sets the location, field and spawn
 * flag, picks forward and backward from the owner, and returns an animation that later applies the
 * tile sprite and a static shared material. Changing Owner from one player to another swaps
 * forward and backward, which turns Rotation and AtForward around. GetSquaresInRange grows outward
 * through the eight surrounding squares and can keep to one owner. LogicalCloneInit copies state
 * into a clone, and UpdateLogicalCloneReferences then hands its references to the manager.
 */
using Belretec.Battle.LogicalClone;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
    /// <summary>
    /// バトルの盤部分を構成するマス.
    /// </summary>
    public class Square : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<Square>
    {
        /// <summary>
        /// Integer grid coordinate with value equality; == and != use the same field comparison as
        /// Equals, so it works as a dictionary or set key.
        /// </summary>
        [Serializable]
        public struct SquareLoc
        {
            public int x;
            public int y;

            public SquareLoc(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                // A boxed SquareLoc compares by its fields; any other type, including null, is
                // unequal.
                return obj is SquareLoc && this.Equals((SquareLoc)obj);
            }

            public bool Equals(SquareLoc obj)
            {
                return x.Equals(obj.x) && y.Equals(obj.y);
            }

            public override int GetHashCode()
            {
                // Each int hashes to itself, so (1, 2) gives (42 * 7 + 1) * 7 + 2 = 2067.
                var hash = 42;
                hash = hash * 7 + x.GetHashCode();
                hash = hash * 7 + y.GetHashCode();
                return hash;
            }

            public override string ToString()
            {
                return StringExtension.Fmt("({0}, {1})", x, y);
            }

            public Vector3 ToVector3()
            {
                // Grid y maps to world z, so (3, 5) becomes (3, 0, 5) on the ground plane.
                return new Vector3(x, 0, y);
            }

            public float Distance(SquareLoc other)
            {
                // Straight-line distance: (0, 0) to (3, 4) is sqrt(9 + 16) = 5.
                return Mathf.Sqrt(Mathf.Pow(x - other.x, 2) + Mathf.Pow(y - other.y, 2));
            }

            public static float Distance(SquareLoc something, SquareLoc otherthing)
            {
                return something.Distance(otherthing);
            }

            public static bool operator ==(SquareLoc a, SquareLoc b)
            {
                return a.Equals(b);
            }

            public static bool operator !=(SquareLoc a, SquareLoc b)
            {
                return !a.Equals(b);
            }

            /// <summary>
            /// Equality comparer that calls the struct's own Equals and GetHashCode.
            /// </summary>
            public class SquareLocComparer : IEqualityComparer<SquareLoc>
            {
                public bool Equals(SquareLoc x, SquareLoc y)
                {
                    return x.Equals(y);
                }

                public int GetHashCode(SquareLoc obj)
                {
                    return obj.GetHashCode();
                }
            }
        }

        /// <summary>
        /// 居場所
        /// </summary>
        public Field field;

        /// <summary>
        /// 実際の盤上の座標、アニメーションにより実際の位置とずれる場合がある。
        /// </summary>
        public SquareLoc location;

        /// <summary>
        /// ことり
        /// </summary>
        public Unit unit;

        /// <summary>
        /// ゲームオブジェクト内のマスの色
        /// </summary>
        public SpriteRenderer squareColor;

        /// <summary>
        /// Created from the first initialised square's material and then shared by every square, so
        /// changing it changes all tiles.
        /// </summary>
        private static Material spriteSharedMaterial;
        public Singletons Singletons
        {
            get { return field.Singletons; }
        }

        public static float Width(Singletons singletons)
        {
            return singletons.field.squareWidth;
        }

        public float Width()
        {
            return Width(Singletons);
        }

        public static float Height(Singletons singletons)
        {
            return singletons.field.squareHeight;
        }

        public float Height()
        {
            return Height(Singletons);
        }

        private bool isSpawnSquare;
        /// <summary>
        /// ことりがでてくるマスかどうか
        /// </summary>
        public bool IsSpawnSquare
        {
            get
            {
                return isSpawnSquare;
            }
        }

        /// <summary>
        /// ことりが。 不正だとアニメーションの逆再生とかちょっと位置がずれたりとか起きる。
        /// </summary>
        private Player owner = null;

        public Player Owner
        {
            get
            {
                return owner;
            }
            set
            {
                // Forward and backward swap only when one player replaces another; setting the
                // owner from or to null keeps the directions.
                if (value != owner)
                {
                    if (value != null && owner != null)
                    {
                        SwapRotation();
                    }

                    owner = value;
                }
            }
        }

        /// <summary>
        /// const_colorのとき使う.
        /// </summary>
        /// <param name="newOwner"></param>
        public void SetOwnerWithoutRotationSwap(Player newOwner)
        {
            // Skips the swap, leaving forward and backward unchanged.
            owner = newOwner;
        }

        /// <summary>
        /// const_color かどうか
        /// </summary>
        public bool OwnerCanBeChanged
        {
            get
            {
                // A location the field reports as protected cannot change owner.
                return !field.IsProtectedSquare(location);
            }
        }

        public void UpdateVisibleColor()
        {
            UpdateVisibleColor(Owner, location);
        }

        public void UpdateVisibleColor(Player owner, SquareLoc location)
        {

            bool isSelf = owner == Singletons.players.SelfPlayer;
            // Checkerboard shading: (2, 4) is light and (2, 3) is dark. C# remainder keeps the
            // sign, so (-1, 0) gives -1 and is dark.
            bool isLight = (location.x + location.y) % 2 == 0;

            var terrain = Singletons.field.terrain;
            Sprite sprite = null;
            // Exactly one of the four branches assigns the sprite: self or opponent, combined with
            // light or dark.
            if (isSelf)
            {
                if (isLight)
                {
                    sprite = terrain.tileSprites.selfLight;
                }
            }
            if (isSelf && !isLight)
            {
                sprite = terrain.tileSprites.selfDark;
            }
            if (!isSelf)
            {
                if (isLight)
                {
                    sprite = terrain.tileSprites.opponentLight;
                }
            }
            if (!isSelf && !isLight)
            {
                sprite = terrain.tileSprites.opponentDark;
            }
            squareColor.sprite = sprite;
        }

        private SquareLoc forwardSquare;
        /// <summary>
        /// 前方の四角形の方向
        /// </summary>
        public SquareLoc ForwardDirection
        {
            get
            {
                // Offset to the forward square: at (2, 3) with forward (2, 4), this is (0, 1).
                return new SquareLoc(forwardSquare.x - location.x, forwardSquare.y - location.y);
            }
        }

        private SquareLoc backwardSquare;
        /// <summary>
        /// 後方の四角形の方向
        /// </summary>
        public SquareLoc BackwardDirection
        {
            get
            {
                return new SquareLoc(backwardSquare.x - location.x, backwardSquare.y - location.y);
            }
        }

        public Square AtTop
        {
            get
            {
                // Spawn squares look up neighbours with GetNormalOrSpawnSquare and other squares
                // with GetNormalSquare; AtRight, AtBottom, AtLeft and AtForward make the same
                // choice.
                return isSpawnSquare
                ? field.GetNormalOrSpawnSquare(this.location.x, this.location.y + 1)
                : field.GetNormalSquare(this.location.x, this.location.y + 1);
            }
        }
        public Square AtRight
        {
            get
            {
                return isSpawnSquare
                ? field.GetNormalOrSpawnSquare(this.location.x + 1, this.location.y)
                : field.GetNormalSquare(this.location.x + 1, this.location.y);
            }
        }
        public Square AtBottom
        {
            get
            {
                return isSpawnSquare
                ? field.GetNormalOrSpawnSquare(this.location.x, this.location.y - 1)
                : field.GetNormalSquare(this.location.x, this.location.y - 1);
            }
        }
        public Square AtLeft
        {
            get
            {
                return isSpawnSquare
                ? field.GetNormalOrSpawnSquare(this.location.x - 1, this.location.y)
                : field.GetNormalSquare(this.location.x - 1, this.location.y);
            }
        }
        public Square AtForward
        {
            get
            {
                return isSpawnSquare
                ? field.GetNormalOrSpawnSquare(forwardSquare)
                : field.GetNormalSquare(forwardSquare);
            }
        }
        public Square AtBackward
        {
            get
            {
                // Unlike the other neighbour properties, this always uses GetNormalOrSpawnSquare,
                // whatever the spawn flag.
                return field.GetNormalOrSpawnSquare(backwardSquare);
            }
        }

        public Quaternion Rotation
        {
            get
            {
                // Looks along the world direction from this square to its forward square, turned
                // by this object's rotation; a forward offset of (0, 1) points along world z
                // before that turn.
                return Quaternion.LookRotation(transform.rotation * (forwardSquare.ToVector3() - this.location.ToVector3()));
            }
        }

        //ownerが切り替わったら必ずこの処理を行える
        public void SwapRotation()
        {
            // Called by the Owner setter when one player replaces another; a second call restores
            // the original directions.
            SquareLoc tempSquareLoc = forwardSquare;
            forwardSquare = backwardSquare;
            backwardSquare = tempSquareLoc;
        }
        /// <summary>
        /// 誰にも使われていないならtrue
        /// </summary>
        public bool IsFree
        {
            get
            {
                return unit == null;
            }
        }
        public int DistanceFromFront
        {
            get
            {
                // Counts rows from the front row the field reports for this column and owner: y =
                // 2 with the front at 5 gives 3.
                var frontY = field.ColFront(this.location.x, this.Owner);
                return Mathf.Abs(this.location.y - frontY);
            }
        }

        public AnimationBlockLibrary.AnimationBlock Init(SquareLoc location,
            Field field,
            bool isSpawn,
            SquareLoc? forwardSquare,
            SquareLoc? backwardSquare)
        {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();

            this.location = location;
            this.field = field;
            this.isSpawnSquare = isSpawn;

            // Hiding the tile is queued in the animation, so a spawn square stays visible until
            // the animation runs.
            if (IsSpawnSquare)
            {
                anim.Add(() => squareColor.gameObject.SetActive(false));
            }

            // Default directions follow the owner at this moment. For the left player, forward is
            // y + 1 and backward is y - 1; for any other owner it is the reverse. Explicit squares
            // override either default.
            if (Owner == Singletons.players.LeftPlayer)
            {

                this.forwardSquare = forwardSquare == null ? new SquareLoc(location.x, location.y + 1) : forwardSquare.Value;
                this.backwardSquare = backwardSquare == null ? new SquareLoc(location.x, location.y - 1) : backwardSquare.Value;
            }
            else
            {
                this.forwardSquare = forwardSquare == null ? new SquareLoc(location.x, location.y - 1) : forwardSquare.Value;
                this.backwardSquare = backwardSquare == null ? new SquareLoc(location.x, location.y + 1) : backwardSquare.Value;
            }

            // Captures the owner now, so an owner change before the animation runs does not alter
            // the sprite it applies.
            var temp = Owner;
            anim.Add(() =>
            {
                UpdateVisibleColor(temp, location);

                if (spriteSharedMaterial == null)
                {
                    spriteSharedMaterial = new Material(squareColor.sharedMaterial);
                }
                squareColor.sharedMaterial = spriteSharedMaterial;
            });

            return anim;
        }

        public AnimationBlockLibrary.AnimationBlock Init(int x, int y, Field field, bool isSpawn = false, SquareLoc? forwardSquare = null, SquareLoc? backwardSquare = null)
        {
            var anim = Init(new SquareLoc(x, y), field, isSpawn, forwardSquare, backwardSquare);
            return anim;
        }

        public void LogicalCloneInit(Square source, LogicalCloneManager cm)
        {
            // Registers the pair first, so the manager can link this source to this clone.
            cm.RegisterObject(source, this);

            this.field = source.field;
            this.location = source.location;
            // Field, unit and owner still refer to the source's objects here; they are passed to
            // the manager later in UpdateLogicalCloneReferences. squareColor is not copied.
            this.unit = source.unit;
            this.isSpawnSquare = source.isSpawnSquare;
            this.owner = source.owner;
            this.forwardSquare = source.forwardSquare;
            this.backwardSquare = source.backwardSquare;
        }

        public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref this.field);
            cm.UpdateThis(ref this.unit);
            cm.UpdateThis(ref this.owner);
        }

        /// <summary>
        /// 指定した範囲内のマスを取得する.
        /// </summary>
        /// <param name="range">指定範囲</param>
        /// <returns></returns>
        public List<Square> GetSquaresInRange(int range, bool considerOwnership = true)
        {
            // Grows the set by one ring per round. Range 0 gives only this square; on open
            // same-owner ground, range 1 gives the 3 x 3 block of 9 and range 2 the 5 x 5 block of
            // 25.
            HashSet<Square> results = new HashSet<Square>();
            HashSet<Square> alreadyGrown = new HashSet<Square>();

            results.Add(this);

            for (int count = 0; count < range; count++)
            {
                // Iterates over a copy because growing adds to results, and changing a HashSet
                // during its own foreach throws.
                HashSet<Square> tempResults = new HashSet<Square>(results);
                foreach (Square square in tempResults)
                {
                    // すでに探索済みかどうか
                    if (!alreadyGrown.Contains(square))
                    {
                        square.GetSquaresInRangeGrow(results, alreadyGrown, considerOwnership);
                    }
                }
            }
            return new List<Square>(results);
        }


        private void GetSquaresInRangeGrow(HashSet<Square> results, HashSet<Square> alreadyGrown, bool considerOwnership)
        {
            // 探索済みとしうる
            alreadyGrown.Add(this);

            // 周囲のマスに探索拡大
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    // The loops include offset (0, 0), which adds this square again without
                    // effect. Neighbours come only from GetNormalSquare, and a null result is
                    // skipped.
                    Square nextSearchSquare = field.GetNormalSquare(location.x + x, location.y + y);
                    // Ownership is compared with the square that is growing. Each added square
                    // matched the square that grew it, so every result shares this square's owner
                    // unless considerOwnership is false.
                    if (nextSearchSquare != null)
                    {
                        // 範囲設定の調整
                        if (!considerOwnership || this.Owner == nextSearchSquare.Owner)
                        {
                            // 探索結果に追加
                            results.Add(nextSearchSquare);
                        }
                    }
                }
            }
        }


    }//Square
}
