/*
 * Fills a tile's title text with its name and rank and paints the title base in a fixed color. The
 * tile is looked up by id in tile storage. Its rank name goes into a format picked by the rank
 * state: Small wraps the text in a rich-text size tag, Normal leaves it plain, and None gives an
 * empty string.
 */
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;

namespace Belretec.Island.UI.Common
{
    public class TileTitleBuilder : Belretec.Common.UI.PartsBuilder.BuilderBase<Option<long>>
    {
        const string RankBaseName = "ランク";
        static readonly Color32 BaseColor = new Color32(0x70, 0x96, 0x66, 0xff);
        static readonly Dictionary<TileTitleRankState, string> TileRankFormats = new Dictionary<TileTitleRankState, string> 
        {
            [TileTitleRankState.None] = string.Empty,
            [TileTitleRankState.Small] = $"<size=30>{RankBaseName}{{0}}</size>",
            [TileTitleRankState.Normal] = $"{RankBaseName}{{0}}", 
        };

        [SerializeField]
        Text titleText;
        [SerializeField]
        Image titleBaseImage;

        public override void Build(Option<long> tileId)
        {
            Build(tileId, TileTitleRankState.Normal);
        }
        public void Build(Option<long> tileId, TileTitleRankState rankState)
        {
            var option = tileId.FlatMap(id => TileStorage.Instance.GetDataById(id));
            var rankOption = option.FlatMap(tile => tile.TileRankData);
            // A missing tile gives an empty name, and a missing tile or rank gives empty rank
            // text.
            var tileName = option.Map(tile => tile.tileName).GetOrElse(string.Empty);
            var tileRank = rankOption.Map(
                rankData => {
                    TileRankFormats.TryGetValue(rankState, out string format);
                    return format.Fmt(rankData.rankName);
                }).GetOrElse(string.Empty);

            // Castle tiles show only the name, because the format uses argument 0 alone. Other
            // tiles append the rank text, for example the name followed by RankBaseName and the
            // rank name for Normal.
            if (option.Map(tile => tile.IsCastle).GetOrElse(false))
            {
                titleText.text = "{0}".Fmt(tileName, tileRank);
            }
            else
            {
                titleText.text = "{0}{1}".Fmt(tileName, tileRank);
            }
            titleBaseImage.color = BaseColor;
        }
    }
}
