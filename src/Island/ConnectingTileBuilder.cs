/*
 * Builds a tile's ground object in stages spread over frames: StartBuilding stores a Vicinity and
 * refills a queue of steps, and Update runs them in order until the queue is empty or MapDirector
 * reports the frame's time is used up. The steps prepare the needed tile meshes, compute ground
 * materials, instantiate the main tile model when its id changed, reshape and paint its mesh,
 * build a collider mesh from it, then release the ground materials reserved for deletion. Init
 * must come first, because StartBuilding throws otherwise. Old ground materials are released
 * through reservation keys that are collected during a build and executed near its end or on
 * destroy.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// 特定のタイルと連続して表示されるタイル。
    /// </summary>
    public class ConnectingTileBuilder : MonoBehaviour
    {
        public long OwnedTileId { get; protected set; }
        /// <summary>
        /// Pending build steps. A step returns true to stay at the head and be retried on a later
        /// frame, or false to be removed so the next one runs.
        /// </summary>
        private Queue<Func<bool>> works = new Queue<Func<bool>>();
        public bool IsBuilding { get; protected set; }
        private GameObject tileGroundObject;
        private Mesh mainMesh;
        private MeshFilter mainMeshFilter;
        private GameObject tileBase;
        private MeshRenderer mainMeshRenderer;
        /// <summary>
        /// Keys from GroundMaterialManager for material sets to be released. They are not cleared
        /// when the queue is refilled, so keys from a build interrupted by StartBuilding are still
        /// executed by the next DeleteUnusedGroundMaterials.
        /// </summary>
        private List<int> groundMaterialsDeletionReservationKeys = new List<int>();
        private MeshCollider mainMeshCollider;
        private Vicinity vicinity;
        private Dictionary<int, GroundMaterial> groundMaterials;
        private bool isInited;
        /// <summary>
        /// Starts true so the first build instantiates the tile object. Only InstantiateTileObject
        /// resets it, so a pending change survives a restarted build.
        /// </summary>
        private bool mainTileIdChanged = true;
        public bool IsInstantiated => tileGroundObject != null;

        /// <summary>
        /// Marks the builder as usable and sets IsBuilding before any step runs. Update does
        /// nothing until this has been called.
        /// </summary>
        public void Init(long ownedTileId)
        {
            isInited = true;
            OwnedTileId = ownedTileId;
            IsBuilding = true;
        }

        public void StartBuilding(Vicinity vicinity)
        {
            if (!isInited)
            {
                throw new InvalidOperationException();
            }
            // The tile object is only re-instantiated when the main tile id differs from the
            // previous vicinity, or an earlier change has not been instantiated yet. A first build
            // always counts as changed because no vicinity was stored yet.
            mainTileIdChanged = mainTileIdChanged || this.vicinity == null
                || this.vicinity.MainTileId != vicinity.MainTileId;
            this.vicinity = vicinity;
            // Clears any steps left from an earlier build, so a second call restarts the pipeline
            // from resource preparation with the new vicinity.
            ResistWorks();
        }

        /// <summary>
        /// The order matters: the mesh is taken from the instantiated object before it is reshaped,
        /// and materials are set before the mesh is optimized and assigned. The collider reads the
        /// assigned mesh, and old materials are released only after the new ones are on the
        /// renderer.
        /// </summary>
        private void ResistWorks()
        {
            works.Clear();
            works.Enqueue(PrepareTileResources);
            works.Enqueue(WaitPreparationFinished);
            works.Enqueue(AssureGroundMaterials);
            works.Enqueue(InstantiateTileObject);
            works.Enqueue(ChangeAltitude);
            works.Enqueue(RecalculateNormals);
            works.Enqueue(RecalculateBounds);
            works.Enqueue(SetGroundMaterials);
            works.Enqueue(OptimizeAndSet);
            works.Enqueue(SetTileCollider);
            works.Enqueue(DeleteUnusedGroundMaterials);
            works.Enqueue(SetFinishedFlag);
        }

        private void Update()
        {
            if (!isInited)
            {
                return;
            }
            while (works.Count > 0)
            {
                // Checked before each step, so several steps can run in one frame and the rest
                // resume on the next.
                if (MapDirector.Instance.IsOvertime())
                {
                    return;
                }
                var work = works.Peek();
                // A true result means the step is waiting. It stays queued and is retried next
                // frame.
                if (work())
                {
                    return;
                }
                works.Dequeue();
            }
        }

        private bool PrepareTileResources()
        {
            // Only requests preparation. The next step polls for completion.
            foreach (var tileId in vicinity.NecessaryTileIds())
            {
                TileMeshYard.Instance.Prepare(tileId);
            }
            return false;
        }

        private bool WaitPreparationFinished()
        {
            foreach (var tileId in vicinity.NecessaryTileIds())
            {
                if (!TileMeshYard.Instance.IsPrepared(tileId))
                {
                    // Any unprepared id keeps this step at the head of the queue.
                    return true;
                }
            }
            return false;
        }

        private bool AssureGroundMaterials()
        {
            // Reserves the previous build's materials before replacing them. On the first build
            // the field is still null.
            ReserveCurrentGroundMaterialDeletion();
            groundMaterials = GroundMaterialManager.Instance.ComputeGroundMaterials(vicinity);
            return false;
        }

        private void ReserveCurrentGroundMaterialDeletion()
        {
            groundMaterialsDeletionReservationKeys.Add(
                GroundMaterialManager.Instance.ResistDeletionReservation(groundMaterials)
            );
        }

        private bool InstantiateTileObject()
        {
            if (!mainTileIdChanged)
            {
                return false;
            }
            if (tileGroundObject != null)
            {
                Destroy(tileGroundObject);
                tileGroundObject = null;
            }
            tileGroundObject = Instantiate(vicinity.MainTileMesh.model3dObject);
            tileGroundObject.transform.position = Vector3.zero;
            // Position is zeroed and the object is then parented without keeping world position,
            // so it sits at this builder's origin.
            tileGroundObject.transform.SetParent(transform, false);
            //hardcorded.
            AddScripts(tileGroundObject);
            // The collider and base are created once per builder and kept across rebuilds, while
            // the tile model is replaced.
            InstantiateTileCollider(transform);
            InstantiateTileBase(transform);
            // Runs after the new children are attached, so they take this object's layer too.
            SetLayer();
            mainMeshFilter = tileGroundObject.GetComponent<MeshFilter>();
            if (mainMeshFilter == null)
            {
                // Missing components are only logged. The method still finishes and clears the
                // change flag.
                Debug.LogError("cannot find mesh filter: " + vicinity.MainTileId);
            }
            mainMeshRenderer = tileGroundObject.GetComponent<MeshRenderer>();
            if (mainMeshRenderer == null)
            {
                Debug.LogError("cannot find mesh renderer: " + vicinity.MainTileId);
            }
            mainTileIdChanged = false;
            return false;
        }

        private void AddScripts(GameObject tileObject)
        {
            // Only direct children are checked, and a billboard component is never added twice.
            for (var i = 0; i < tileObject.transform.childCount; i++)
            {
                var child = tileObject.GetChild(i);
                switch (child.name)
                {
                    case "Billboard":
                        if (child.GetComponent<IslandBillboard>() == null)
                        {
                            child.AddComponent<IslandBillboard>();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void InstantiateTileBase(Transform parentTransform)
        {
            if (tileBase != null)
            {
                return;
            }
            tileBase = Instantiate(IslandAssets.GetInstance(gameObject.scene).tileBase);
            tileBase.transform.localScale = Vector3.one;
            tileBase.transform.SetParent(parentTransform, false);
        }

        private void InstantiateTileCollider(Transform parentTransform)
        {
            if (mainMeshCollider != null)
            {
                return;
            }
            var tileResponder = Instantiate(IslandAssets.GetInstance(gameObject.scene).tileCollider);
            if (tileResponder == null)
            {
                return;
            }
            tileResponder.transform.SetParent(parentTransform, false);
            mainMeshCollider = tileResponder.MeshCollider;
            tileResponder.SetOwnedTileId(OwnedTileId);
        }

        private void SetLayer()
        {
            gameObject.SetLayerRecursively(gameObject.layer);
        }

        private bool ChangeAltitude()
        {
            // The reshaped mesh is assigned back to the filter in OptimizeAndSet.
            mainMesh = mainMeshFilter.mesh;
            MeshVerticesArranger.ChangeVertices(vicinity, ref mainMesh);
            return false;
        }

        private bool RecalculateNormals()
        {
            MeshNormalsArranger.ChangeNormals(ref mainMesh);
            return false;
        }

        private bool RecalculateBounds()
        {
            mainMesh.RecalculateBounds();
            return false;
        }

        private bool OptimizeAndSet()
        {
            mainMesh.Optimize();
            mainMeshFilter.mesh = mainMesh;
            return false;
        }

        private bool SetGroundMaterials()
        {
            // Filled by the MaterialFunctions calls below and assigned to the renderer as a whole.
            var materials = new Material[43];
            //indices are same with vertices
            var vertexCount = mainMesh.vertices.Length;
            var colors = new Color32[vertexCount];
            int vertexIndex;
            for (vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
            {
                // Each vertex starts at full red with the other channels at zero, before the
                // material functions adjust the colors.
                colors[vertexIndex] = new Color32(255, 0, 0, 0);
            }
            // Four copies of the source tile mesh's UVs, one per channel, later become uv to uv4.
            // Copying from the source mesh means each build starts from unmodified UVs, not from
            // those written by an earlier build.
            var checkedUvs =
                new[]
                {
                    vicinity.MainTileMesh.mesh.uv.Clone() as Vector2[],
                    vicinity.MainTileMesh.mesh.uv.Clone() as Vector2[],
                    vicinity.MainTileMesh.mesh.uv.Clone() as Vector2[],
                    vicinity.MainTileMesh.mesh.uv.Clone() as Vector2[]
                };
            // Each edge gets periphery and then verge materials for its center, left and right.
            // Corners follow, and the main ground material is applied last.
            foreach (var clock in MeshUtility.EdgeClocks())
            {
                MaterialFunctions.SetCenterPeripheryMaterial(clock, groundMaterials, vicinity, ref materials,
                    ref checkedUvs, ref colors);
                MaterialFunctions.SetLeftPeripheryMaterial(clock, groundMaterials, vicinity, ref materials,
                    ref checkedUvs, ref colors);
                MaterialFunctions.SetRightPeripheryMaterial(clock, groundMaterials, vicinity, ref materials, 
                    ref checkedUvs, ref colors);
                MaterialFunctions.SetCenterVergeMaterial(clock, groundMaterials, vicinity, ref materials,
                    ref checkedUvs, ref colors);
                MaterialFunctions.SetLeftVergeMaterial(clock, groundMaterials, vicinity, ref materials,
                    ref checkedUvs, ref colors);
                MaterialFunctions.SetRightVergeMaterial(clock, groundMaterials, vicinity, ref materials,
                    ref checkedUvs, ref colors);
            }
            foreach (var clock in MeshUtility.CornerClocks())
            {
                MaterialFunctions.SetCornerVergeMaterial(clock, groundMaterials, vicinity, ref materials,
                    ref checkedUvs, ref colors);
            }
            MaterialFunctions.SetMainGroundMaterial(groundMaterials, vicinity, ref materials, ref checkedUvs, 
                ref colors);
            mainMesh.colors32 = colors;
            mainMesh.uv = checkedUvs[0];
            mainMesh.uv2 = checkedUvs[1];
            mainMesh.uv3 = checkedUvs[2];
            mainMesh.uv4 = checkedUvs[3];
            mainMeshRenderer.materials = materials;
            return false;
        }

        private bool SetTileCollider()
        {
            var colliderMesh = new Mesh();
            var colliderVertexIndices = MeshUtility.ColliderVertexIndices;
            // Index 0 is the center, 1..n are the top vertices taken from the mesh, and n+1..2n
            // are the same points dropped to y = -1. For n = 6 that gives 13 vertices, and
            // ColliderTriangles must index into this layout.
            var vertices = new Vector3[colliderVertexIndices.Length * 2 + 1];
            var center = Vector3.zero;
            for (var i = 0; i < colliderVertexIndices.Length; i++)
            {
                var vertexIndex = colliderVertexIndices[i];
                // Reads the mesh assigned in OptimizeAndSet, so the collider follows the reshaped
                // heights.
                var vert = mainMeshFilter.mesh.vertices[vertexIndex];
                vertices[i + 1] = vert;
                vertices[i + 1 + colliderVertexIndices.Length] = new Vector3(vert.x, -1, vert.z);
                center += vert;
            }
            // The center is the plain average of the top vertices. For example, (0,0,0) and
            // (2,2,0) give (1,1,0).
            center /= colliderVertexIndices.Length;
            vertices[0] = center;
            colliderMesh.vertices = vertices;
            colliderMesh.triangles = MeshUtility.ColliderTriangles;
            mainMeshCollider.sharedMesh = colliderMesh;
            return false;
        }

        private bool DeleteUnusedGroundMaterials()
        {
            ExecuteGroundMaterialDeletionReservation();
            return false;
        }

        private void ExecuteGroundMaterialDeletionReservation()
        {
            // Runs after the new materials are on the renderer and releases every set reserved so
            // far, including the previous build's.
            groundMaterialsDeletionReservationKeys.ForEach(GroundMaterialManager.Instance.ExecuteDeletionReservation);
            groundMaterialsDeletionReservationKeys.Clear();
        }

        private bool SetFinishedFlag()
        {
            // Init is the only place IsBuilding is set true, so this is the one step that clears
            // it.
            IsBuilding = false;
            return false;
        }

        private void OnDestroy()
        {
            // Skipped when the manager is gone. Otherwise the current materials are reserved and
            // every pending key, including keys from an unfinished build, is executed at once.
            if (GroundMaterialManager.Instance != null)
            {
                ReserveCurrentGroundMaterialDeletion();
                ExecuteGroundMaterialDeletionReservation();
            }
            groundMaterials = null;
        }
    }
}
