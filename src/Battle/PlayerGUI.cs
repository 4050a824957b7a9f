/*
 * Holds one player's battle HUD parts: the name and league display, the per-color captain panels,
 * the skill cut-in and a gradient overlay. Init must run before GetCaptainGUI, because Init fills
 * the color-to-panel dictionary from the five serialized captain fields.
 */
using Belretec.Common.Enum;
using Belretec.User;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
  public class PlayerGUI : MonoBehaviour {
    public Belretec.Common.UI.UserName.UserNameAndLeague userNameAndLeague;
    public RectTransform baseFrameTransform;
    public CaptainDetail captainDetail;
    public SkillCutIn skillCutIn;
    public Image gradient;

    public CaptainGUI redCaptain;
    public CaptainGUI blueCaptain;
    public CaptainGUI greenCaptain;
    public CaptainGUI yellowCaptain;
    public CaptainGUI cyanCaptain;

    /// <summary>
    /// Keyed by UnitColor through a custom comparer, and empty until Init runs.
    /// </summary>
    Dictionary<UnitColor, CaptainGUI> captains
      = new Dictionary<UnitColor, CaptainGUI>(new UnitColorEqualityComparer());

    public void Init(Player player, int? rate) {
      userNameAndLeague.Init(player.PlayerName, isShowLeague: true, leagueRate: rate);

      // Indexer assignment overwrites existing entries, so calling Init again just rebinds the
      // same five colors.
      captains[UnitColor.Red] = redCaptain;
      captains[UnitColor.Blue] = blueCaptain;
      captains[UnitColor.Green] = greenCaptain;
      captains[UnitColor.Yellow] = yellowCaptain;
      captains[UnitColor.Cyan] = cyanCaptain;
    }

    /// <summary>
    /// For a color that Init did not register, including any lookup made before Init, this logs an
    /// error and returns null instead of letting KeyNotFoundException escape.
    /// </summary>
    public CaptainGUI GetCaptainGUI(UnitColor color) {
      CaptainGUI captainGUI;
      try {
        captainGUI = captains[color];
      } catch (KeyNotFoundException) {
        Debug.LogError("No CaptainGUI found of color " + color + "!");
        return null;
      }
      return captainGUI;
    }

    /// <summary>
    /// Builds a league icon for the given rate under the given parent.
    /// </summary>
    protected void SetLeagueIcon(int rate, RectTransform parent) {
      var leagueBuilder = UserUIInstantiater.LeagueIcon(parent);
      leagueBuilder.Build(rate);
    }

    public void SetGradientVisible(bool visible) {
      gradient.gameObject.SetActive(visible);
    }
  }
}
