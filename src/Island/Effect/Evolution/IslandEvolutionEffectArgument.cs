/*
 * Data types that carry an evolution request: positioned tiles are grouped into blocks, and a
 * request pairs a list of base blocks with one evolved block. EvolvingTile and
 * IslandEvolutionEffectArgument hold the same two fields. The argument can be built from an
 * EvolvingTile, in which case it shares that object's list and block rather than copying them.
 * TileBlock and PositionedTile override ToString with text that lists their contents.
 */
using Belretec.Common.Storage;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Effect;
using UnityEngine;


namespace Belretec.Island.Effect.Evolution
{
    public class IslandEvolutionEffectArgument
    {
        public List<TileBlock> baseTiles;
        public TileBlock evolvedTile;

        public IslandEvolutionEffectArgument(List<TileBlock> baseTiles, TileBlock evolvedTile)
        {
            this.baseTiles = baseTiles;
            this.evolvedTile = evolvedTile;
        }

        /// <summary>
        /// Takes the references from tiles, so the argument and the EvolvingTile share the same
        /// list and block objects.
        /// </summary>
        public IslandEvolutionEffectArgument(EvolvingTile tiles)
        {
            baseTiles = tiles.baseTiles;
            evolvedTile = tiles.evolvedTile;
        }
    }

    public class PositionedTile
    {
        public long tileId;
        public HexagonalCoordinates position;

        public PositionedTile(long tileId, HexagonalCoordinates position)
        {
            this.tileId = tileId;
            this.position = position;
        }

        public override string ToString()
        {
            return $"[PositionedTile] tileId={tileId}, position={position}";
        }
    }

    public class TileBlock
    {
        public List<PositionedTile> tiles;

        public TileBlock()
        {
            tiles = new List<PositionedTile>();
        }

        public TileBlock(PositionedTile positionedTile) : this()
        {
            tiles.Add(positionedTile);
        }

        /// <summary>
        /// Stores the given list itself, so the block and the caller share it.
        /// </summary>
        public TileBlock(List<PositionedTile> positionedTiles)
        {
            tiles = positionedTiles;
        }

        public void Add(PositionedTile tile)
        {
            tiles.Add(tile);
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder("[EvolvingTile]");
            // Each tile goes on its own line, prefixed by its zero-based index.
            for (var description = 0; description < tiles.Count; description++)
            {
                builder.AppendLine();
                builder.AppendFormat("count = {0} {1}", description, tiles[description].ToString());
            }

            return builder.ToString();
        }
    }

    public class EvolvingTile
    {
        public List<TileBlock> baseTiles;
        public TileBlock evolvedTile;

        /// <summary>
        /// Starts with no base blocks and an empty evolved block.
        /// </summary>
        public EvolvingTile()
        {
            this.baseTiles = new List<TileBlock>();
            this.evolvedTile = new TileBlock();
        }

        /// <summary>
        /// Single-base form: wraps the one base block in a new one-item list.
        /// </summary>
        public EvolvingTile(TileBlock baseTile, TileBlock evolvedTile)
        {
            baseTiles = new List<TileBlock>();
            baseTiles.Add(baseTile);
            this.evolvedTile = evolvedTile;
        }

        public EvolvingTile(List<TileBlock> baseTiles, TileBlock evolvedTile)
        {
            this.baseTiles = baseTiles;
            this.evolvedTile = evolvedTile;
        }
    }
}
