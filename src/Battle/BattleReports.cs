/*
 * Holds the battle result report and an array of further report behaviours, assigned in the
 * Inspector.
 */
using UnityEngine;

namespace Belretec.Battle
{
  public class BattleReports : MonoBehaviour
  {
    public BattleResultReport battleResultReport;
    public ReportBehaviour[]  reports;
  }
}
