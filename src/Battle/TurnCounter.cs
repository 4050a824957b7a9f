/*
 * Shows elapsed and maximum turns as "current/max". Each setter stores its value and redraws the
 * text, so a value not yet set shows as 0: after only SetTurnCount(3), the text reads "3/0".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
  /// <summary>
  /// ターン数のUIカウンター
  /// </summary>
  public class TurnCounter : MonoBehaviour
  {
    [SerializeField] private Text turnCountText; // ターン数の表示Text

    private int currentTurnCount = 0; // 現在の経過ターン数
    private int currentMaxTurnCount = 0; // 現在の最大ターン数

    // カウンターを表示
    public void Show() 
    {
      gameObject.SetActive(true);
    }

    // カウンターを非表示
    public void Hide()
    {
      gameObject.SetActive(false);
    }

    // 現在の経過ターン数を設定
    public void SetTurnCount(int count)
    {
      currentTurnCount = count;
      UpdateText();
    }

    // 現在の最大ターン数を設定
    public void SetMaxTurnCount(int count)
    {
      currentMaxTurnCount = count;
      UpdateText();
    }

    // 現在の経過ターン数と最大ターン数を文字に反映させる
    private void UpdateText()
    {
      turnCountText.text = string.Format("{0}/{1}",currentTurnCount, currentMaxTurnCount);
    }
  }
}
