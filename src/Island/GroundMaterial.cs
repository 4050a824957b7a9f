/*
 * Holds one ground material for a combination of up to four tiles: a copy of a base material
 * carrying those tiles' ground textures, the tile ids in slot order, and a usage count. Init fills
 * it, and Use and Unuse adjust the count. AllocateIndices tells which slots a selection of tile
 * ids maps to. A blank variant shares one material among users and marks slot 0 with -1.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Storage;
using Belretec.Network;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// GroundMaterial
    /// </summary>
    public class GroundMaterial : MonoBehaviour
    {
        /// <summary>
        /// マテリアル
        /// </summary>
        public Material Material { get; protected set;}

        /// <summary>
        /// 使用タイルIDs
        /// </summary>
        public long[] TileIds { get; protected set;}

        /// <summary>
        /// 使用数
        /// </summary>
        public int UsingCount { get; protected set; }

        void OnDestroy()
        {
            // Only clears the reference; the instanced Material is not destroyed here.
            Material = null;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="tileIds">Tile identifiers.</param>
        /// <param name="baseMaterial">回転タイル生成用に渡されたマテリアル</param>
        public void Init(long[] tileIds, Material baseMaterial)
        {
            TileIds = tileIds;
            // Instantiate makes a copy, so the SetTexture calls below change neither baseMaterial
            // nor any other GroundMaterial.
            Material = Instantiate<Material>(baseMaterial);
            UsingCount = 0;

            // Slot i gets texture property _Tex(i+1). Ids after the fourth get no texture, and an
            // id with no TileMesh leaves that slot's texture as it was in the base material.
            for (int i = 0; i < tileIds.Length; ++i) {
                Option<TileMesh> tileMeshOption = TileMeshYard.Instance.Get(tileIds[i]);
                if (tileMeshOption.IsEmpty) {
                    continue;
                }

                Texture texture = tileMeshOption.Get().groundTexture;

                switch (i) {
                case 0:
                    Material.SetTexture("_Tex1", texture);
                    break;
                case 1:
                    Material.SetTexture("_Tex2", texture);
                    break;
                case 2:
                    Material.SetTexture("_Tex3", texture);
                    break;
                case 3:
                    Material.SetTexture("_Tex4", texture);
                    break;
                }
            }
        }

        /// <summary>
        /// 使用数を増やす
        /// </summary>
        public void Use()
        {
            UsingCount += 1;
        }

        /// <summary>
        /// 使用数を減らす
        /// </summary>
        public void Unuse()
        {
            UsingCount -= 1;
        }

        /// <summary>
        /// 選択タイルID一覧から、テクスチャの割当順を考慮してどの順番が最適またはどうやっても合わないかを返す
        /// </summary>
        /// <returns>どの順番で入れたら、最適かを指し示すList。確実に合わないときはNoneを返す</returns>
        /// <param name="argTileIds">選択されたタイルIDリスト</param>
        public Option<List<int>> AllocateIndices(List<long> argTileIds)
        {
            // A one-element selection is compared with slot 0 only. With TileIds [5,7,…], the
            // selection [5] gives Some([0]) and [7] gives None.
            if (argTileIds.Count == 1) {
                if (TileIds[0] == argTileIds[0]) {
                    List<int> indices = new List<int>();
                    indices.Add(0);
                    return new Some<List<int>>(indices);
                }
                return new None<List<int>>();
            }

            List<int> result = new List<int>();
            HashSet<int> usedIndices = new HashSet<int>();
            // Greedy matching: each selected id takes the lowest unused slot holding that id. With
            // TileIds [5,7,5,-1], the selection [5,5] gives [0,2], [7,5] gives [1,0], and [5,9]
            // gives None. An empty selection gives Some of an empty list.
            foreach (long argTileId in argTileIds) {
                bool found = false;
                for (int i = 0; i < TileIds.Length; i++) {
                    if (usedIndices.Contains(i)) {
                        continue;
                    }

                    if (TileIds[i] == argTileId) {
                        result.Add(i);
                        usedIndices.Add(i);
                        found = true;
                        break;
                    }
                }

                if (!found) {
                    return new None<List<int>>();
                }
            }

            return new Some<List<int>>(result);
        }


        /// <summary>
        /// 空の地面かどうかを調べる
        /// </summary>
        /// <returns>空の地面かどうか</returns>
        public bool IsBlank()
        {
            // Reads only slot 0, so TileIds must already be set by Init or SetBlankGroundMaterial.
            return !BaseStorageData.IsValidId(TileIds[0]);
        }

        /// <summary>
        /// 空の地面用のマテリアルとして初期化する。
        /// </summary>
        /// <param name="sharedBlankMaterial">シェアする空の地面用のマテリアル</param>
        public void SetBlankGroundMaterial(Material sharedBlankMaterial)
        {
            // The shared material is used as is, without a copy. The count starts at 1, and
            // TileIds becomes four entries with -1 in slot 0 and 0 in the rest.
            Material = sharedBlankMaterial;
            UsingCount = 1;
            TileIds = new long[4];
            TileIds[0] = -1;
        }
    }
}
