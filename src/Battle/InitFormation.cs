/*
 * Holds five board positions set in the inspector, one per unit colour. Get turns them into a new
 * dictionary from colour to square location on each call.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
    public class InitFormation : MonoBehaviour
    {
        /// <summary>
        /// 配置座標を設定する.
        /// </summary>
        public Vector2 redLoc;
        public Vector2 blueLoc;
        public Vector2 greenLoc;
        public Vector2 yellowLoc;
        public Vector2 cyanLoc;

        /// <summary>
        /// 陣形の座標を取得する.
        /// </summary>
        public Dictionary<UnitColor, Square.SquareLoc> Get()
        {
            // Keys are compared with UnitColorEqualityComparer rather than the default enum
            // comparison.
            Dictionary<UnitColor, Square.SquareLoc> unitLocations = new Dictionary<UnitColor, Square.SquareLoc>
                (new UnitColorEqualityComparer());
            // Casting truncates toward zero, so a position of (2.7, -1.5) becomes square (2, -1),
            // and any fraction is dropped.
            unitLocations.Add(UnitColor.Red, new Square.SquareLoc((int)redLoc.x, (int)redLoc.y));
            unitLocations.Add(UnitColor.Blue, new Square.SquareLoc((int)blueLoc.x, (int)blueLoc.y));
            unitLocations.Add(UnitColor.Green, new Square.SquareLoc((int)greenLoc.x, (int)greenLoc.y));
            unitLocations.Add(UnitColor.Yellow, new Square.SquareLoc((int)yellowLoc.x, (int)yellowLoc.y));
            unitLocations.Add(UnitColor.Cyan, new Square.SquareLoc((int)cyanLoc.x, (int)cyanLoc.y));
            return unitLocations;
        }
    }
}
