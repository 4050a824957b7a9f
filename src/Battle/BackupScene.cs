/*
 * Saves and restores the logical state of a battle scene. BackupCurrentScene copies the live state
 * and random generator into a SceneBackup. RestoreBackup writes that copy back onto the existing
 * objects in place, removes squares and units the backup lacks, relinks references, refreshes
 * captain GUI and then re-backs up.
 */
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle {
	public static class BackupScene {

        [System.Serializable]
        public class SceneBackup {
            public LogicalCloner.SceneClone sceneClone;

            public SceneBackup() {
                sceneClone = new LogicalCloner.SceneClone();
            }
        }

        public static void BackupCurrentScene(BackupScene.SceneBackup sceneBackup, Singletons source) {
            LogicalCloner.CopyCurrentState(sceneBackup.sceneClone, source);
            // ランダムを次の値を得るまで巻き戻す
            sceneBackup.sceneClone.singletons.random.CloneRandom(source.random);
            // The turn in the root name identifies the backup in the restore log.
            sceneBackup.sceneClone.root.name = "BackupScene Turn " + source.controller.TurnCount;
        }

        public static void RestoreBackup(Singletons target, BackupScene.SceneBackup sceneBackup) {
            Debug.Log("Restoring backup... " + sceneBackup.sceneClone.root.name);
            var manager = new LogicalCloneManager();
            // 差分更新
            var field = target.field;
            var controller = target.controller;
            field.LogicalCloneInit(sceneBackup.sceneClone.field, manager);
            // The live unit container is placed into the backup before restoring singletons, so
            // the restore keeps the scene's own container.
            sceneBackup.sceneClone.singletons.unitContainer = target.unitContainer;
            target.RestoreBackup(sceneBackup.sceneClone.singletons, manager);
            controller.LogicalCloneInit(sceneBackup.sceneClone.controller, manager);
            foreach (Transform squareTransform in field.squareContainer.transform) {
                var squareCloning = squareTransform.GetComponent<Square>();
                if (squareCloning == null) {
                    continue;
                }
                if (sceneBackup.sceneClone.squaresRecord.TryGetValue(squareCloning, out var squareCloned)) {
                    squareCloning.LogicalCloneInit(squareCloned, manager);
                } else {
                    // Squares and units without a record were created after the backup and are
                    // removed. Unity destroys them after the current frame, so this child
                    // enumeration is unaffected.
                    Object.Destroy(squareCloning.gameObject);
                }
            }
            foreach (Transform unitTransform in target.unitContainer.transform) {
                var unitCloning = unitTransform.GetComponent<Unit>();
                if (unitCloning == null) {
                    continue;
                }
                if (sceneBackup.sceneClone.unitsRecord.TryGetValue(unitCloning, out var unitCloned)) {
                    unitCloning.LogicalCloneInit(unitCloned, manager);
                } else {
                    Object.Destroy(unitCloning.gameObject);
                }
            }

            // References are resolved only after field, squares and units are all restored, so
            // links between them can be mapped; the GUI refresh relies on the result.
            manager.UpdateAllReferences();
            foreach (var captain in target.players.AllCaptains) {
                captain.UpdateGUIAfterClone();
            }
            target.players.captainOrdering.UpdateGUIAfterClone();

            // Backing up again makes the stored copy mirror the restored scene, including its
            // random state.
            BackupCurrentScene(sceneBackup, target);

            Debug.Log("Backup restored!");
        }
	}
}
