/*
 * Builds or refreshes an inactive copy of the battle scene that holds its logical state: field,
 * singletons, controller, squares and units. Components kept in the SceneClone are reused where
 * possible and surplus ones are destroyed, so repeated calls refresh the copy instead of
 * rebuilding it. Every copied object is initialized against one shared LogicalCloneManager. The
 * closing UpdateAllReferences call then swaps cross-references from source objects to their
 * clones, which is why it must run after every object has been initialized.
 */
using UnityEngine;
using System.Collections.Generic;

using Belretec.Battle.LogicalClone;

namespace Belretec.Battle.LogicalClone
{
    public static class LogicalCloner
    {
        /// <summary>
        /// Holds the clone objects between calls; squaresRecord and unitsRecord map source to clone
        /// and are rebuilt on every call.
        /// </summary>
        [System.Serializable]
        public class SceneClone
        {
            public GameObject root;
            public Singletons singletons;
            public Controller controller;
            public Field field;
            public GameObject squaresGO;
            public List<Square> squares;
            public Dictionary<Square,Square> squaresRecord;
            public GameObject unitsGO;
            public List<Soldier> soldiers;
            public List<CaptainUnit> captainUnits;
            public Dictionary<Unit, Unit> unitsRecord;
            
        }

        public static void CopyCurrentState(SceneClone cloneScene, Singletons sourceSingletons)
        {
            var sourceField = sourceSingletons.field;
            var cloneManager = new LogicalCloneManager();

            // The root is created inactive, so every clone object under it stays inactive in the
            // hierarchy and gets no Unity update callbacks.
            if (cloneScene.root == null)
            {
                cloneScene.root = new GameObject();
                cloneScene.root.SetActive(false);
            }

            if (cloneScene.field == null)
            {
                var fieldGO = new GameObject();
                fieldGO.name = "NewField";
                fieldGO.transform.parent = cloneScene.root.transform;
                cloneScene.field = fieldGO.AddComponent<Field>();
            }

            cloneScene.field.LogicalCloneInit(sourceField, cloneManager);

            if (cloneScene.squaresGO == null)
            {
                cloneScene.squaresGO = new GameObject();
                cloneScene.squaresGO.name = "NewSquares";
                cloneScene.squaresGO.transform.parent = cloneScene.field.transform;
            }

            if (cloneScene.unitsGO == null)
            {
                cloneScene.unitsGO = new GameObject();
                cloneScene.unitsGO.transform.name = "NewUnits";
                cloneScene.unitsGO.transform.parent = cloneScene.field.transform;
            }

            // Singletons is never reused: any previous copy is destroyed and the source is
            // instantiated again on each call.
            if (cloneScene.singletons != null)
                Object.Destroy(cloneScene.singletons.gameObject);

            var cloneSingletons = Object.Instantiate<Singletons>(sourceSingletons).GetComponent<Singletons>();
            cloneSingletons.LogicalCloneInit(sourceSingletons, cloneManager);
            cloneSingletons.transform.parent = cloneScene.root.transform;
            cloneSingletons.unitContainer = cloneScene.unitsGO;
            cloneScene.singletons = cloneSingletons;

            if (cloneScene.controller == null)
            {
                var controllerGO = new GameObject();
                controllerGO.name = "NewController";
                controllerGO.transform.parent = cloneScene.root.transform;
                // Adding the component by the source's runtime type keeps any Controller subclass
                // in the copy.
                cloneScene.controller = controllerGO.AddComponent(sourceSingletons.controller.GetType()) as Controller;
            }
            
            cloneScene.controller.LogicalCloneInit(sourceSingletons.controller, cloneManager);
            

            // Only child GameObjects are removed; soldiers and captain units are added as
            // components on unitsGO itself, so they survive for reuse.
            foreach (Transform child in cloneScene.unitsGO.transform)
                Object.Destroy(child.gameObject);

            // The previous lists are kept in locals as a reuse pool, while the SceneClone gets
            // fresh lists and records that are filled during this pass.
            var sourceSquares = sourceField.AllSquares;
            var squares = cloneScene.squares ?? new List<Square>();
            cloneScene.squares = new List<Square>(sourceSquares.Count);
            cloneScene.squaresRecord = new Dictionary<Square, Square>();
            var soldiers = cloneScene.soldiers ?? new List<Soldier>();
            cloneScene.soldiers = new List<Soldier>(soldiers.Count);
            var captainUnits = cloneScene.captainUnits ?? new List<CaptainUnit>();
            cloneScene.captainUnits = new List<CaptainUnit>(captainUnits.Count);
            cloneScene.unitsRecord = new Dictionary<Unit, Unit>();


            // Counts reused soldiers only; once it reaches the pool size, new Soldier components
            // are added instead.
            int currSoldierI = 0;
            for (int i = 0; i < sourceSquares.Count; i++)
            {
                Square cs;
                // Squares are reused by index: the i-th old square is reinitialized from the i-th
                // source square.
                if (i < squares.Count)
                {
                    squares[i].LogicalCloneInit(sourceSquares[i], cloneManager);
                    cloneScene.squares.Add(squares[i]);
                    cloneScene.squaresRecord.Add(sourceSquares[i], squares[i]);
                }
                else
                {
                    cs = cloneScene.squaresGO.AddComponent<Square>();
                    cs.LogicalCloneInit(sourceSquares[i], cloneManager);
                    cloneScene.squares.Add(cs);
                    cloneScene.squaresRecord.Add(sourceSquares[i], cs);
                }

                var unit = sourceSquares[i].unit;

                // Every unit that is not a captain unit is cast to Soldier, and each square's unit
                // is cloned in step with that square.
                if (! unit.IsCaptainUnit)
                {
                    var unitSoldier = (Soldier)unit;
                    Soldier soldier;
                    if (currSoldierI < soldiers.Count)
                    {
                        soldiers[currSoldierI].LogicalCloneInit(unitSoldier, cloneManager);
                        cloneScene.soldiers.Add(soldiers[currSoldierI]);
                        cloneScene.unitsRecord.Add(unitSoldier, soldiers[currSoldierI]);
                        currSoldierI++;
                    }
                    else
                    {
                        soldier = cloneScene.unitsGO.AddComponent<Soldier>();
                        soldier.LogicalCloneInit(unitSoldier, cloneManager);
                        cloneScene.soldiers.Add(soldier);
                        cloneScene.unitsRecord.Add(unitSoldier, soldier);
                    }
                }
                else
                {

                    var unitCaptainUnit = unit.AsCaptainUnit;
                    // Captain units are matched by colour and owner instead of by position; a unit
                    // with no match gets a new component.
                    var captainUnit = captainUnits.Find(ocu => ocu.Color == unitCaptainUnit.Color && ocu.Owner == unitCaptainUnit.Owner) ??
                        cloneScene.unitsGO.AddComponent<CaptainUnit>();
                    captainUnit.LogicalCloneInit(unitCaptainUnit, cloneManager);
                    cloneScene.captainUnits.Add(captainUnit);
                    cloneScene.unitsRecord.Add(unitCaptainUnit, captainUnit);
                }
            }

            // Surplus old squares are destroyed; for example, 40 pooled squares against 36 source
            // squares destroys indices 36 to 39.
            if (cloneScene.squares.Count < squares.Count)
                for (int i = cloneScene.squares.Count; i < squares.Count; i++)
                    Object.Destroy(squares[i]);

            // Soldiers were reused from the front of the pool, so only the trailing unused ones
            // are destroyed.
            if (cloneScene.soldiers.Count < soldiers.Count)
                for (int i=cloneScene.soldiers.Count; i<soldiers.Count; i++)
                    Object.Destroy(soldiers[i]);

            // Unmatched captain units are found by colour and owner, not by position. Indices are
            // gathered from the highest down, so each RemoveAt leaves the indices still waiting to
            // be removed valid.
            if (cloneScene.captainUnits.Count < captainUnits.Count)
            {
                var itemToRemove = new List<int>();
                for (int i = captainUnits.Count - 1; i >= 0; i--)
                {
                    var ocu = captainUnits[i];
                    if (cloneScene.captainUnits.Find(cu => ocu.Color == cu.Color && ocu.Owner == cu.Owner) == null)
                    {
                        itemToRemove.Add(i);
                    }
                }

                foreach (var i in itemToRemove)
                {
                    Object.Destroy(captainUnits[i]);
                    captainUnits.RemoveAt(i);
                }
            }

            // Must come last: every clone has registered by now, and the map is cleared
            // afterwards.
            cloneManager.UpdateAllReferences();

        }


    }
}
