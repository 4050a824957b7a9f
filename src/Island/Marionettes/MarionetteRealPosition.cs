/*
 * Tracks the marionette's place as a LocationOnIsland, a tile id plus an offset on that tile.
 * UpdatePosition copies the derived world position to the transform, or parks it at the invisible
 * position when the current child is hidden. It also matches the marionette's layer to its tile.
 * Movement can re-home the location to the nearest displayed tile on the same layer once the
 * offset leaves the owning tile's hexagon.
 */
using UnityEngine;
using Belretec.Island.Marionettes;
using System;
using System.Linq;
using Belretec.Common;
using Elrezo;

namespace Belretec.Island.Marionettes {
  [Serializable]
  public class MarionetteRealPosition : MarionetteParts {
    public MarionetteRealPosition(Marionette marionette) : base(marionette) {}

    /// <summary>
    /// A missing current child counts as visible.
    /// </summary>
    private bool IsVisible { get { return this.MA.CurrentChild == null || this.MA.CurrentChild.IsVisible; } }

    public LocationOnIsland Location { get; protected set; }

    /// <summary>
    /// Gives -1 while no location has been set.
    /// </summary>
    public long OwnedTileId { get { return this.Location == null ? -1 : this.Location.OwnedTileId; } }

    public Vector3 CurrentWorldPosition { get { return this.Location == null ? IslandConstants.InvisiblePosition : this.Location.WorldPosition; } }

    public void UpdatePosition(){
      if(!this.IsVisible){
        this.Marionette.transform.position = IslandConstants.InvisiblePosition;
      } else {
        this.Marionette.transform.position = this.CurrentWorldPosition;
        // The layer is only synchronized when the owning tile has a display tile.
        var displayTileOrNone = OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Get(this.OwnedTileId);
        if(displayTileOrNone.IsEmpty){
          return;
        }
        var displayTile = displayTileOrNone.Get();

        if(this.Marionette.gameObject.layer != displayTile.gameObject.layer) {
          this.Marionette.SetLayerRecursively(displayTile.gameObject.layer);
        }
      }
    }

    public void OverwriteLocation(LocationOnIsland location) {
      this.Location = location;
    }

    public void MoveOnGround(Vector3 movement) {
      // Dereferences Location, so a location must have been set before moving on the ground.
      this.Location = new LocationOnIsland(this.Location.OwnedTileId, this.Location.PositionOnTile + movement);
      if (!this.IsOutOfOwnedTile()) {
        return;
      }
      this.ReplaceToBestOwnedTile(this.CurrentWorldPosition);
    }

    private bool IsOutOfOwnedTile() {
      // While hidden, nothing counts as out of tile, so the offset can grow without re-homing.
      if (!this.IsVisible) {
        return false;
      }

      if (!OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Exists(this.Location.OwnedTileId)) {
        return true;
      }

      // Treats each unit's WorldPosition as a neighbour center offset and ignores height. The
      // point has left the hexagon if it is nearer some neighbour than the center: with a
      // neighbour at (1, 0, 0) and a point at (0.6, 0, 0), 0.16 < 0.36, so it is out.
      foreach (var hexUnit in HexagonalCoordinates.Units) {

        var posOnTile = this.Location.PositionOnTile;
        var squareDistanceFromTileCenter = new Vector3(posOnTile.x, 0, posOnTile.z).sqrMagnitude;
        var squareDistance = new Vector3(posOnTile.x - hexUnit.WorldPosition.x, 0, posOnTile.z - hexUnit.WorldPosition.z).sqrMagnitude;

        if (squareDistance < squareDistanceFromTileCenter) {
          return true;
        }
      }

      return false;
    }

    private void ReplaceToBestOwnedTile(Vector3 currentWorldPosition) {
      // Candidates are the client tiles on the same layer as the current owned tile. Those without
      // a display tile are dropped, and the one whose center is nearest the position wins.
      var displayTileOrNone =
        OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance
          .GetAllClientTilesOnSameLayer(this.OwnedTileId)
          .Select(clientTile =>
            OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Get(clientTile.OwnedTileId))
          .Where(option => option.IsDefined)
          .OrderBy(displayTileOption =>
            (displayTileOption.Get().transform.position - currentWorldPosition).sqrMagnitude)
          .FirstOrDefault();

      // FirstOrDefault yields null when no candidate remains; the location is then left unchanged.
      if (displayTileOrNone == null)
        return;

      if (displayTileOrNone.IsEmpty)
        return;

      var displayTile = displayTileOrNone.Get();
      this.SetNewLocation(displayTile, currentWorldPosition);
    }

    private void SetNewLocation(DisplayTile displayTile, Vector3 worldPosition) {
      // Stores the offset from the tile's position together with the world position itself.
      this.Location = new LocationOnIsland(displayTile.OwnedTileId, worldPosition - displayTile.transform.position, worldPosition);
    }

    /// <summary>
    /// A null newOwnedTileId keeps the current tile. If the chosen tile has no display tile, the
    /// nearest one on the same layer is used instead.
    /// </summary>
    public void MoveByWorldPosition(Vector3 worldPosition, long? newOwnedTileId) {
      var displayTileOrNone =
        OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Get(newOwnedTileId.HasValue ? newOwnedTileId.Value : this.OwnedTileId);

      if (displayTileOrNone.IsEmpty) {
        this.ReplaceToBestOwnedTile(worldPosition);
        return;
      }

      var displayTile = displayTileOrNone.Get();
      this.SetNewLocation(displayTile, worldPosition);
    }
  }
  
}
