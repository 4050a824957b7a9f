/*
 * Stores tutorial soldier colors as parallel lists of board squares and unit colors, and reshapes
 * them into a color per square and, for each side, respawn colors grouped into columns.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Belretec.Battle.Tutorial
{
  using Common.Enum;

  public class TutorialSoldierColors : ScriptableObject
  {
    [SerializeField]
    public List<Square.SquareLoc> defaultLocations;
    [SerializeField]
    public List<UnitColor> defaultUnitColors;
    [SerializeField]
    public List<Square.SquareLoc> selfLocations;
    [SerializeField]
    public List<UnitColor> selfRespawnColors;
    [SerializeField]
    public List<Square.SquareLoc> opponentLocations;
    [SerializeField]
    public List<UnitColor> opponentRespawnColors;

    public Dictionary<Square.SquareLoc, UnitColor> ColorsPerLoc
    {
      get
      {
        // Zip pairs the two lists by index and stops at the shorter one; a repeated square makes
        // ToDictionary throw, and a new dictionary is built on every get.
        return defaultLocations
          .Zip(defaultUnitColors, (loc, color) => new { loc = loc, color = color })
          .ToDictionary(
            a => a.loc,
            a => a.color
          );
      }
    }

    public List<List<UnitColor>> SelfRespawnColorsPerColumn
    {
      get
      {
        // Groups by column x, orders columns by x and each column's colors by y; entries (1,2,A),
        // (0,0,B), (1,0,C) give [[B],[C,A]], and a column with no entries gets no empty list.
        return selfLocations
          .Zip(selfRespawnColors, (loc, color) => new { loc = loc, color = color })
          .GroupBy(
            a => a.loc.x,
            a => a
          )
          .OrderBy(grp => grp.Key)
          .Select(grp => grp
            .OrderBy(a => a.loc.y)
            .Select(a => a.color)
            .ToList()
          )
          .ToList();
      }
    }
    
    public List<List<UnitColor>> OpponentRespawnColorsPerColumn
    {
      get
      {
        // Same grouping as the self respawn list, applied to the opponent's squares and colors.
        return opponentLocations
          .Zip(opponentRespawnColors, (loc, color) => new { loc = loc, color = color })
          .GroupBy(
            a => a.loc.x,
            a => a
          )
          .OrderBy(grp => grp.Key)
          .Select(grp => grp
            .OrderBy(a => a.loc.y)
            .Select(a => a.color)
            .ToList()
          )
          .ToList();
      }
    }
  }
}
