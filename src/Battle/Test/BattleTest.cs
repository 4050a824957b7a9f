/*
 * Sandbox scene for trying battle behaviour by hand. Start sets up battle values, randomness and
 * player sides, then initializes the field, flipping the owner of squares (1,3) and (1,2). It
 * places the inspector's units as captains or soldiers, initializes the controller and cut-in
 * camera, and fills every free square with a spawned soldier. Reset re-initializes each unit on a
 * normal square to its base stats and ends the test script if it supports that. The other methods
 * toggle skill lights, apply the slow-motion factor each frame and trigger the test script.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage;
using AnimationBlockLibrary;
using Elrezo;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Belretec.Battle.Test
{
    public class BattleTest : MonoBehaviour
    {
        [SerializeField] private Singletons singletons;
        [SerializeField] private Field field;
        public BattleLights lights;

        public Singletons Singletons
        {
            get { return singletons; }
        }

        /// <summary>
        /// Copied to Time.timeScale every frame in Update: 1 is normal speed, and 0.5 runs the
        /// battle at half speed.
        /// </summary>
        [SerializeField] private float sloMo = 1f;

        /// <summary>
        /// Wrapper that lets a list of units sit inside another serialized list;
        /// initUnits[x].list[y] is the unit for normal square (x, y).
        /// </summary>
        [Serializable]
        private class UnitListWrapper
        {
            public List<Unit> list = new List<Unit>(8);
        
        
        }

        /// <summary>
        /// CaptainUnitの初期HP
        /// </summary>
        public int initHealth = 100;
        /// <summary>
        /// CaptainUnitの初期通常攻撃攻撃力
        /// </summary>
        public int initAttack = 1;
        /// <summary>
        /// 初期状態のユニット一覧
        /// </summary>
        [SerializeField] private List<UnitListWrapper> initUnits = new List<UnitListWrapper>(6);

        private void Awake()
        {
            Debug.LogError("Please set BATTLETEST!");
        }

        public TestSomething testScript;

        private void Start()
        {
            // 画面の動的更新を60に設定する
            Application.targetFrameRate = 60;
            
            Singletons.InitBattleValues(true);
            Singletons.random.Init();
            Singletons.players.SetLeftRight(true);
            field.Init(Singletons, false, (ab) =>
            {
                field.GetNormalSquare(1, 3).Owner = field.GetNormalSquare(1, 3).Owner.OtherPlayer;
                field.GetNormalSquare(1, 2).Owner = field.GetNormalSquare(1, 2).Owner.OtherPlayer;
                // Walls and square colors are redrawn only after the field's init animation, so
                // the two flipped owners show up.
                ab.Execute(() =>
                {
                    field.FieldWallsRedraw();
                    field.GetNormalSquare(1, 3).UpdateVisibleColor();
                    field.GetNormalSquare(1, 2).UpdateVisibleColor();
                });
            });

            // x indexes initUnits and y the unit within it, matching GetNormalSquare(x, y); null
            // entries leave the square free for the spawn loop below.
            for (int x = 0; x < initUnits.Count; x++)
            {
                for (int y = 0; y < initUnits[x].list.Count; y++)
                {
                    var unit = initUnits[x].list[y];

                    if (unit != null)
                    {
                        Square squ = field.GetNormalSquare(x, y);
                        if (unit.IsCaptainUnit)
                        {
                            var cup = unit.AsCaptainUnit;
                            Captain captain = Factories.Instance.factory.Captain();
                            // Weapon data is looked up by the weapon type's numeric value, so that
                            // value must be a WeaponStorage id.
                            var weaponData = WeaponStorage.Instance.GetDataById((long) cup.weapon.GetWeaponType()).Value;
                            captain.name = unit.name;
                            // Every captain here gets the card data with id 11; only its name and
                            // color come from the placed unit.
                            captain.CardData = CardStorage.Instance.GetDataById(11).Value;
                            captain.InitReferences(squ.Owner, cup.Color);
                            captain.InitStats(initHealth, initAttack, weaponData.GetWeaponDamageCalculator(), 0);
                            captain.SetUnit(cup);

                            // Uses the health just set by InitStats, so it must come after that
                            // call.
                            captain.InitHealthDividers(captain.Health);

                            // Visible health and skill charge are refreshed only once the unit's
                            // init animation has run.
                            cup.Init(Singletons, squ, captain, cup.weapon.GetWeaponType(), (ab) =>
                            {
                                ab.Execute(() =>
                                {
                                    captain.SetIsDeadVisible(false);
                                    captain.UpdateVisibleHealthRaw();
                                    captain.UpdateVisibleSkillChargeRaw().Execute(null);
                                });
                            });

                            // Added to the owner's camp before the cut-in camera is initialized
                            // from AllCaptains below.
                            squ.Owner.camp.AddCaptain(captain);
                        }
                        else
                        {
                            // Any non-captain unit is treated as a Soldier, and its init animation
                            // plays right away.
                            var soldier = unit as Soldier;
                            soldier.Init(Singletons, squ, squ.Owner, false).Execute(null);
                        }    
                    }
                }
            }
            
            
            
            Singletons.controller.Init(Singletons).Execute(null);
            Singletons.cutInCamera.InitCamera(Singletons.players.AllCaptains);
            
            var squares = field.AllSquares;
                    
            // Squares left free by the inspector layout get a spawned soldier, which is hidden
            // when the square is a spawn square.
            for (var i = 0; i < squares.Count; i++)
            {
                if (squares[i].IsFree)
                {
                    var animAndSoldier = Singletons.unitSpawner.SpawnSoldier(Singletons, squares[i], squares[i].Owner, true);

                    var soldier = animAndSoldier.Item1;
                    var anim = animAndSoldier.Item2;

                    anim.Execute(null);
                    if (squares[i].IsSpawnSquare)
                    {
                        soldier.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Restores units in place without respawning, and only units on normal squares are
        /// touched. Captains are re-initialized on their square, their status effects are cleared,
        /// their stats are reset from the Base values and their passive skill is re-initialized.
        /// Soldiers are re-initialized and made visible.
        /// </summary>
        public void Reset()
        {
            var squ = field.AllNormalSquares;
            
            for (var i = 0; i < squ.Count; i++)
            {
                var unit = squ[i].unit;

                if (unit != null)
                {
                    if (unit.IsCaptainUnit)
                    {
                        var cup = unit.AsCaptainUnit;
                        Captain captain = cup.captain;
                        var weaponData = WeaponStorage.Instance.GetDataById((long) cup.weapon.GetWeaponType()).Value;

                        cup.Init(cup.Singletons, cup.Square, captain, cup.weapon.GetWeaponType(), (ab) =>
                        {
                            ab.Execute(null);
                        });
                        cup.Visible = true;

                        captain.RemoveAllStatusEffects().Execute(null);
                        captain.InitStats(captain.BaseHealth, captain.BaseMeanAttackDamage, weaponData.GetWeaponDamageCalculator(), 0);

                        if (captain.passiveSkill != null)
                        {
                            captain.passiveSkill.Init(captain);
                        }
                        
                        captain.SetIsDeadVisible(false);
                        captain.UpdateVisibleHealthRaw();
                        captain.UpdateVisibleSkillChargeRaw().Execute(null);
                    }
                    else
                    {
                        var soldier = unit as Soldier;
                        soldier.Init(soldier.Singletons, soldier.Square, soldier.Owner, false).Execute(null);
                        soldier.Visible = true;
                    }    
                }
            }

            // End() is called only when the test script implements ITestEndable.
            if (testScript is ITestEndable)
            {
                (testScript as ITestEndable).End();
            }
        }
        
        /// <summary>
        /// Decides which highlight animation runs next. It flips only in the animation's completion
        /// callback, so a second press before that starts the same animation again.
        /// </summary>
        private bool lightsOn = true;
        
        public void LightSwitch()
        {
            if (lightsOn)
            {
                lights.SkillHighlightStartAnim(() => lightsOn = false);
            }
            else
            {
                lights.SkillHighlightEndAnim(() => lightsOn = true);
            }
        }

        private void Update()
        {
            Time.timeScale = sloMo;
        }

        /// <summary>
        /// Forwards to the attached test script, which must be assigned.
        /// </summary>
        public void Test()
        {
            testScript.Test();
        }
    }
}
