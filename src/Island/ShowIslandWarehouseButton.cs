/*
 * Island button whose click asks the current island state to show the warehouse, keeping the base
 * class's sound list.
 */
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Island {
    public class ShowIslandWarehouseButton
        : IslandButton {

        protected override void OnClickByIslandButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickShowWarehouseButton();
        }
    }
}
