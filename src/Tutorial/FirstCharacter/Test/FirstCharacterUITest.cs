/*
 * Test harness that opens the selection canvas in its own scene after one second and logs the
 * reported index and card ID as a warning.
 */
using System.Collections;
using UnityEngine;

namespace Belretec.Tutorial.FirstCharacter.Test
{
    public class FirstCharacterUITest : MonoBehaviour
    {
        private IEnumerator Start()
        {
            yield return new WaitForSeconds(1.0f);

            FirstCharacterUICanvas.Open(gameObject.scene, (i, v) =>
            {
                Debug.LogWarningFormat("Complete Test: index={0} cardId={1}", i, v);
            });
        }
    }
}
