/*
 * Builds the production-type row for a tile. The ID overload looks the tile up, swaps castle tiles
 * for CastleTreasure and hands the result to the treasure overload. That overload writes the
 * treasure name, shrinks the text to fit, and builds or reuses the thumbnail and heading sill. The
 * base Build always asks for text fitting.
 */
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;
using UnityEngine.UI;

using Elrezo;

namespace Belretec.Island.UI.Common
{
    /// <summary>
    /// タイルIDから, タイルの生産タイプUIを構成する
    /// </summary>
    public class TileProductionTypeBuilder : BuilderBase<Option<long>>
    {
        /// <summary>
        /// 表題テキスト
        /// </summary>
        private const string HeadText = "生産種類";

        /// <summary>
        /// お宝名のタイトル
        /// </summary>
        [SerializeField]
        private Text treasureText = null;

        /// <summary>
        /// パーツの親要素
        /// </summary>
        [SerializeField]
        private RectTransform tileInformationSillParent;
        /// <summary>
        /// 表題テキストビルダーのプレハブ
        /// </summary>
        [SerializeField]
        private TileInformationSillBuilder tileInformationSillPrefab;

        /// <summary>
        /// インスタンス化されたtileInformationSillビルダー
        /// </summary>
        private TileInformationSillBuilder sillBuilder;

        /// <summary>
        /// サムネイルの親要素
        /// </summary>
        [SerializeField]
        private RectTransform thumbnailParent = null;

        /// <summary>
        /// お宝表示用サムネイルのビルダー
        /// </summary>
        [SerializeField]
        private ThumbnailProductionTypeBuilder thumbnailPrefab = null;

        /// <summary>
        /// インスタンス化された、お宝種別表示用のビルダー
        /// </summary>
        private ThumbnailProductionTypeBuilder thumbnailBuilder = null;


        /// <summary>
        /// tileId から生産種別 UI を構成する
        /// </summary>
        public override void Build(Option<long> tileId)
        {
            Build(tileId, true);
        }

        public void Build(Option<long> tileId, bool autoFitText)
        {
            // An empty ID or a missing tile gives an empty option. The name is then blank and the
            // thumbnail is not rebuilt.
            var tileOption =
                tileId.FlatMap(id => BaseStorage<TileStorage, TileData>.Instance.GetDataById(id))
                      .Map<Belretec.Treasure.ITreasureIconOwner>(tile =>
                      {
                          Belretec.Treasure.ITreasureIconOwner treasureOwner;
                          // Castle tiles use CastleTreasure, so the name and icon come from the
                          // FieldCastle type rather than from the tile itself.
                          if (tile.IsCastle){
                              treasureOwner = new CastleTreasure();
                          }
                          else{
                              treasureOwner = tile;
                          }
                          return treasureOwner;
                      });
            Build(tileOption, autoFitText);
        }

        /// <summary>
        /// tileOption から生産種別 UI を構成する
        /// </summary>
        public void Build(Option<Belretec.Treasure.ITreasureIconOwner> tileOption, bool autoFitText = true)
        {
            string treasure =
                tileOption.Map(tile => Belretec.Treasure.TreasureUtility.GetTreasureName(tile)).GetOrElse(string.Empty);

            treasureText.text = treasure;

            // フォントがボックスからはみ出しそうな場合は, サイズを落して縦揃えを一番下にする
            var fontSize = treasureText.fontSize;
            // Each pass lowers the font size by one and moves the text down one unit. This repeats
            // until the text fits, the size reaches 8, or fitting is off. A 14-point text that
            // never fits ends at 8 after six passes, 6 units lower.
            while (treasureText.preferredWidth > treasureText.rectTransform.rect.width && fontSize > 8 && autoFitText){
                --fontSize;
                treasureText.rectTransform.anchoredPosition += new Vector2(0, -1);
                treasureText.fontSize = fontSize;
            }

            // The thumbnail builder is created once and rebuilt on each call, but only when a
            // treasure is present.
            if (thumbnailPrefab != null && tileOption.IsDefined){
                //ThumbnailProductionTypeBuilderが無いなら作る
                if (thumbnailBuilder == null){
                    thumbnailBuilder = Instantiate(thumbnailPrefab);
                    thumbnailBuilder.transform.SetParent(thumbnailParent, false);
                }
                thumbnailBuilder.Build(tileOption.Get());
            }

            if (tileInformationSillPrefab != null)
            {
                if (sillBuilder == null){
                    sillBuilder = Instantiate(tileInformationSillPrefab);
                    sillBuilder.transform.SetParent(tileInformationSillParent, false);
                }
                // Init runs on every build, so the heading is applied again even to a reused sill.
                sillBuilder.Init(HeadText);
            }
        }
    }
}
