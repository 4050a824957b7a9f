/*
 * Displays per-turn and total elapsed real time plus a turn count. Switching either timer on
 * records its start time, and Update rewrites the enabled labels every frame. Switching a timer
 * off freezes its last text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
  public class TimeMeasure : MonoBehaviour {
    public Text turnTime;
    public Text totalTime;
    public Text turnCount;

    bool turnTimeOn;
    bool totalTimeOn;

    float turnTimeStart;
    float totalTimeStart;


    public void SetTotalTimeOn(bool b) {
      totalTimeOn = b;
      if (b) {
        totalTimeStart = Time.realtimeSinceStartup;
      }
    }

    public void SetTurnTimeOn(bool b) {
      turnTimeOn = b;
      if (b) {
        turnTimeStart = Time.realtimeSinceStartup;
      }
    }

    public void SetTurnCount(int c) {
      turnCount.text = c.ToString();
    }


    // Update is called once per frame
    void Update() {
      if (turnTimeOn) {
        // realtimeSinceStartup ignores Time.timeScale, so paused or slowed game time still counts.
        turnTime.text = string.Format("{0:0.00}s", Time.realtimeSinceStartup - turnTimeStart);
      }

      if (totalTimeOn) {
        // Trace: 125.4 s elapsed shows "2m 05s", and the minutes have no upper limit.
        totalTime.text = string.Format("{0:#0}m {1:00}s", Mathf.Floor((Time.realtimeSinceStartup - totalTimeStart) / 60), (Time.realtimeSinceStartup - totalTimeStart) % 60);
      }
    }
  }
}
