/*
 * On every 30th Update, gives the Text a random opaque color with red, green and blue each drawn
 * from 0 to 0.75, so it never turns fully bright. The counter wraps at 30, so the first change
 * comes on the 30th frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// オブジェクトのTextコンポーネントをランダムに色変更
    /// </summary>
    [RequireComponent(typeof (Text))]
    public class TextRandomColor : MonoBehaviour
    {
        [HideInInspector] public Text text;

        private int counter = 0;

        private void Awake() {
            text = GetComponent<Text>();
        }

        private void Update() {
            counter++;
            counter = counter % 30;
            if (counter == 0) {
                text.color = new Color(Random.Range(0.0f, 0.75f), Random.Range(0.0f, 0.75f), Random.Range(0.0f, 0.75f));
            }
        }
    }
}
