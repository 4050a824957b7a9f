/*
 * Keeps every GroundMaterial component on this object, keyed by its Unity Material, and answers
 * lookups by tile id list. Awake registers a blank material that serves any empty list, so it must
 * run before any search or creation. New materials get their tile ids padded to four from the
 * first id before they are registered. Use and Unuse move use counts, and a material whose count
 * drops to zero or below is removed and destroyed.
 */
using System.Collections.Generic;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    public class GroundMaterialStorehouse : MonoBehaviour
    {
        [SerializeField]
        private Material blending4BaseMaterial = null;

        [SerializeField]
        private Material blankMaterial = null;

        /// <summary>
        /// Shared by every empty tile list and registered in groundMaterials like any other
        /// material.
        /// </summary>
        private GroundMaterial blankGroundMaterial = null;

        private Dictionary<Material, GroundMaterial> groundMaterials = new Dictionary<Material, GroundMaterial>();

        private void Awake()
        {
            blankGroundMaterial = gameObject.AddComponent<GroundMaterial>();
            blankGroundMaterial.SetBlankGroundMaterial(blankMaterial);
            groundMaterials.Add(blankGroundMaterial.Material, blankGroundMaterial);
        }

        public GroundMaterial CreateGroundMaterial(ref List<long> tileIds)
        {
            if (tileIds.Count <= 0)
            {
                // 何も描画していない場合
                return blankGroundMaterial;
            }
            SwapTileIdsForManyMainGroundMaterials(ref tileIds);
            // Example: [B,A] becomes [B,A,B,B]. The caller's list changes too, because it is
            // passed by ref.
            for (var i = tileIds.Count; i < 4; i++) // メインのTileからコピーして埋める
            {
                tileIds.Add(tileIds[0]);
            }
            GroundMaterial groundMaterial = gameObject.AddComponent<GroundMaterial>();
            groundMaterial.Init(tileIds.ToArray(), blending4BaseMaterial);
            groundMaterials.Add(groundMaterial.Material, groundMaterial);
            return groundMaterial;
        }

        /// <summary>
        /// Moves to index 0 the first id that no registered material has as its first tile id, so
        /// the new material becomes that tile's main material. If every id already has one, the
        /// order stays unchanged. Example: [A,B] where only A has a main material becomes [B,A].
        /// </summary>
        private void SwapTileIdsForManyMainGroundMaterials(ref List<long> tileIds)
        {
            // 消去予約されているかもしれないのでメインにできるやつを探すのを優先する
            for (var i = 0; i < tileIds.Count; i++)
            {
                var hasMainGroundMaterial = SearchMainGroundMaterial(tileIds[i]);
                if (hasMainGroundMaterial.IsEmpty)
                {
                    // メイングラウンドが定義されていないものを定義するように入れ替える
                    var tempId = tileIds[0];
                    tileIds[0] = tileIds[i];
                    tileIds[i] = tempId;
                    return;
                }
            }
        }

        /// <summary>
        /// Scans all registered materials and returns the first whose first tile id equals the
        /// given id.
        /// </summary>
        private Option<GroundMaterial> SearchMainGroundMaterial(long mainTileId)
        {
            foreach (var material in groundMaterials)
            {
                var groundMaterial = material.Value;
                if (groundMaterial.TileIds[0] == mainTileId)
                {
                    return new Some<GroundMaterial>(groundMaterial);
                }
            }
            return new None<GroundMaterial>();
        }

        public Option<GroundMaterial> SearchGroundMaterial(List<long> necessaryTileIds)
        {
            if (necessaryTileIds.Count <= 0) // 1. 描画データがない
            {
                return new Some<GroundMaterial>(blankGroundMaterial);
            }
            if (necessaryTileIds.Count == 1) // 2. メインだけあればいい。
            {
                return SearchMainGroundMaterial(necessaryTileIds[0]);
            }
            // Returns the first material whose AllocateIndices accepts the list. When several
            // could, Dictionary enumeration order decides which.
            foreach (var material in groundMaterials)
            {
                var groundMaterial = material.Value;
                var reEnableMaterial = groundMaterial.AllocateIndices(necessaryTileIds);
                if (reEnableMaterial.IsDefined)
                {
                    return new Some<GroundMaterial>(groundMaterial);
                }
            }
            // どうあってもダメだった
            return new None<GroundMaterial>();
        }

        public void Use(Dictionary<int, GroundMaterial> argGroundMaterials)
        {
            foreach (var announcement in argGroundMaterials)
            {
                var groundMaterial = announcement.Value;
                groundMaterial.Use();
            }
        }

        public void Unuse(Dictionary<int, GroundMaterial> argGroundMaterials)
        {
            if (argGroundMaterials == null) // 削除予定が無い
            {
                return;
            }

            foreach (var idMaterial in argGroundMaterials)
            {
                var groundMaterial = idMaterial.Value;
                groundMaterial.Unuse();
                // Destroy removes the component at the end of the frame. The dictionary entry is
                // dropped immediately, so later searches skip it.
                if (groundMaterial.UsingCount <= 0)
                {
                    if (groundMaterials.ContainsKey(groundMaterial.Material))
                    {
                        groundMaterials.Remove(groundMaterial.Material);
                        Object.Destroy(groundMaterial);
                    }
                    else
                    {
                        Debug.LogError("cannot find ground material in storehouse");
                    }
                }
            }
        }
    }
}
