/*
 * Builds tile models for an evolution animation. The evolved block's tiles go under one parent,
 * and each base block's tiles go under its own parent. Init runs evolved-tile creation and then
 * base-tile creation through the coroutine runner, and IsLoading stays true until the runner's
 * completion callback fires. Within a block, each tile is created in parallel and placed at its
 * hex position. The block's tiles are then shifted together so that their computed centre sits at
 * the parent's origin. IslandEvolutionParameter trims the base blocks to at most four.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Effect;
using Belretec.Common.UI;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Island.Effect.Evolution
{
    public class IslandEvolutionParameter
    {
        /// <summary>
        /// Upper bound on the base blocks kept. CreateBaseTiles picks baseTileParents by block
        /// index, so that list needs at least as many entries as the blocks kept.
        /// </summary>
        public const int MaxBaseCount = 4;

        public List<TileBlock> baseTiles;
        public TileBlock evolvedTile;

        public IslandEvolutionParameter(List<TileBlock> baseTiles, TileBlock evolvedTile)
        {
            // With more than four blocks, a new list holding the first four is built. Otherwise
            // the caller's own list is stored, so later changes to it show here too.
            if (baseTiles.Count > MaxBaseCount)
            {
                this.baseTiles = new List<TileBlock>();

                for (var i = 0; i < MaxBaseCount; i++)
                {
                    var val = baseTiles[i];
                    this.baseTiles.Add(val);
                }
            }
            else
            {
                this.baseTiles = baseTiles;
            }

            this.evolvedTile = evolvedTile;
        }
    }

    public class IslandEvolutionAnimatorController : AnimatorController
    {
        /// <summary>
        /// One parent per base block, matched by index.
        /// </summary>
        [SerializeField]
        private List<Transform> baseTileParents;
        [SerializeField]
        private Transform evolvedTileParents;
        [SerializeField]
        private SimpleTileBuilder simpleTileBuilderPrefab;
        [SerializeField]
        private Material blankMaterial;

        /// <summary>
        /// Set only by the completion callback passed in Init; IsLoading returns its negation.
        /// </summary>
        private bool toInitFinihed;

        public override bool IsLoading()
        {
            return !toInitFinihed;
        }

        public void Init(IslandEvolutionParameter parameter)
        {
            base.Init();
            var runner = CoroutineRunner.Instance;
            // The evolved block's coroutine is listed before the base blocks' coroutine, and the
            // callback here is what ends the loading state.
            runner.SafeStartCoroutinesSequential(new List<IEnumerator>
            {
                CreateEvolvedTiles(parameter.evolvedTile),
                CreateBaseTiles(parameter)
            }, () => { toInitFinihed = true; });
        }

        /// <summary>
        /// Spawns a builder under parent, waits until it reports built, sets its local position
        /// from the hex coordinates, and then appends it to the shared list. Because tiles are
        /// appended as they finish, list order can differ from request order.
        /// </summary>
        private IEnumerator CreateTile(long tileId, Transform parent, HexagonalCoordinates position,
            List<SimpleTileBuilder> tiles)
        {
            var builder = Instantiate(simpleTileBuilderPrefab);
            builder.Init(tileId, parent.gameObject);

            // Polls each frame until the load ends. A tile whose asset fails to load is built
            // without a model.
            while (builder.IsBuilt == false)
            {
                yield return null;
            }

            FixTilePosition(builder, position);
            tiles.Add(builder);
        }

        /// <summary>
        /// Starts one CreateTile per tile in the block through the runner and yields each frame
        /// until the runner's callback sets isFinish. It then centres the collected tiles as one
        /// group.
        /// </summary>
        private IEnumerator CreateEvolvedTiles(TileBlock tileBlock)
        {
            var isFinish = false;
            var coroutines = new List<IEnumerator>();
            var tiles = new List<SimpleTileBuilder>();
            for (var i = 0; i < tileBlock.tiles.Count; i++)
            {
                var tile = tileBlock.tiles[i];
                coroutines.Add(CreateTile(tile.tileId, evolvedTileParents, tile.position, tiles));
            }

            CoroutineRunner.Instance.SafeStartCoroutinesParallel(coroutines, () => isFinish = true);

            while (isFinish == false)
            {
                yield return null;
            }

            CenteringMultiTilePosition(tiles);
        }

        private IEnumerator CreateBaseTiles(IslandEvolutionParameter parameter)
        {
            var isFinish = false;
            var baseTiles = parameter.baseTiles;
            var coroutines = new List<IEnumerator>();
            // One list per base block, so each block is centred on its own parent independently of
            // the others.
            var tiles = new List<List<SimpleTileBuilder>>();
            for (var i = 0; i < baseTiles.Count; i++)
            {
                var tileList = new List<SimpleTileBuilder>();
                tiles.Add(tileList);
                var tileBlocks = baseTiles[i].tiles;
                foreach (var tileBlock in tileBlocks)
                {
                    coroutines.Add(CreateTile(tileBlock.tileId, baseTileParents[i], tileBlock.position, tileList));
                }
            }

            CoroutineRunner.Instance.SafeStartCoroutinesParallel(coroutines, () => isFinish = true);

            while (isFinish == false)
            {
                yield return null;
            }

            foreach (var tileList in tiles)
            {
                CenteringMultiTilePosition(tileList);
            }
        }

        private void FixTilePosition(SimpleTileBuilder builder, HexagonalCoordinates position)
        {
            // The hex coordinates' WorldPosition is used as an offset local to the parent.
            builder.transform.localPosition = position.WorldPosition;
        }

        /// <summary>
        /// Y軸方向に対して全体の重心が中央に見えるようにする。
        /// X軸についてはモデル上真ん中が"感覚的"に見えてる位置にならない(おそらく視線的にずれてるんだと思う)ので、
        /// X軸方向は中央になるよう見た目は調整するものとする。
        /// </summary>
        private void CenteringMultiTilePosition(List<SimpleTileBuilder> builders)
        {
            // Zero or one tile is left where it is, so a single tile stays at its own hex position
            // and is not pulled back to the origin.
            if (builders.Count <= 1)
            {
                return;
            }

            // diff is a shift in the horizontal plane: its x is local x and its y is local z.
            var diff = Vector2.zero;
            if (builders.Count == 2)
            {
                var pos1 = builders[0].transform.localPosition;
                var pos2 = builders[1].transform.localPosition;
                // Two tiles: the shift is the midpoint of their x/z points (z stored in y). For
                // example, x values 0 and 2 give a shift of +1, so the tiles end at -1 and 1.
                diff.x = (pos1.x + pos2.x) / 2.0f;
                diff.y = (pos1.z + pos2.z) / 2.0f;
            }
            else if (builders.Count == 3)
            {
                var pos1 = builders[0].transform.localPosition;
                var pos2 = builders[1].transform.localPosition;
                var pos3 = builders[2].transform.localPosition;
                // Three tiles: the shift is the mean of the three points. For example, (0,0),
                // (3,0) and (0,3) give (1,1).
                diff = CalcTriangeCenter(new Vector2(pos1.x, pos1.z), new Vector2(pos2.x, pos2.z),
                    new Vector2(pos3.x, pos3.z));
            }
            else
            {
                // 4枚以上は扇型に配置していくので、4枚より多くなることはない。
                var outerPoints = new List<Vector2>();
                var triangleSizes = new List<float>();
                // Four or more: a fan of triangles from the origin through each pair of
                // neighbours. Each triangle's centroid is weighted by its signed area (half the
                // cross product), giving the area centroid. Tiles are taken in angular order
                // around the origin, with any tile at the origin last.
                var mean = builders.Aggregate(Vector3.zero, (s, b) => s + b.transform.localPosition);
                var meanDir = new Vector2(mean.x, mean.z);
                // The sort key is the signed angle in degrees from the mean direction, between
                // -180 and 180. A tile exactly at the origin gets float.MaxValue and so sorts
                // last.
                var ordered = builders.OrderBy(b =>
                {
                    var p = b.transform.localPosition;
                    var v = new Vector2(p.x, p.z);
                    return v == Vector2.zero ? float.MaxValue : Vector2.SignedAngle(meanDir, v);
                }).ToList();
                // Each consecutive pair plus the origin forms one triangle, so n tiles give n - 1
                // triangles.
                for (var i = 0; i < ordered.Count - 1; i++)
                {
                    var pos1 = ordered[i].transform.localPosition;
                    var pos2 = ordered[i + 1].transform.localPosition;
                    outerPoints.Add(CalcTriangeCenter(new Vector2(pos1.x, pos1.z), new Vector2(pos2.x, pos2.z)));
                    // Signed area is half the 2D cross product. For example, (2,0) then (0,2)
                    // gives (2*2 - 0*0)/2 = 2, and the reverse order gives -2. A tile at the
                    // origin contributes zero area.
                    triangleSizes.Add((pos1.x * pos2.z - pos1.z * pos2.x) / 2.0f);
                }

                var triangleSum = triangleSizes.Sum();

                for (var i = 0; i < outerPoints.Count; i++)
                {
                    diff.x += outerPoints[i].x * triangleSizes[i];
                    diff.y += outerPoints[i].y * triangleSizes[i];
                }

                // Dividing by the total signed area gives the area-weighted centroid. If the areas
                // sum to zero, the float division yields infinity or NaN.
                diff.x = diff.x / triangleSum;
                diff.y = diff.y / triangleSum;
            }

            foreach (var tile in builders)
            {
                // Every tile gets the same offset of minus diff on x and z and 0 on y, so the
                // tiles keep their layout relative to each other.
                tile.transform.AddLocalPos(-diff.x, 0, -diff.y);
            }
        }

        private Vector2 CalcTriangeCenter(Vector2 pos1, Vector2 pos2, Vector2 pos3)
        {
            return (pos1 + pos2 + pos3) / 3.0f;
        }

        /// <summary>
        /// Returns the centroid of the triangle formed by the two points and the origin. For
        /// example, (3,0) and (0,3) give (1,1).
        /// </summary>
        private Vector2 CalcTriangeCenter(Vector2 pos1, Vector2 pos2)
        {
            return CalcTriangeCenter(pos1, pos2, Vector2.zero);
        }
    }
}
