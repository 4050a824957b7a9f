/*
 * Keeps a boundary line at the edge of a linked Image's fill and hides the line when the fill is
 * exactly 0 or 1. Awake caches this object's own Image and deactivates the object if no linked
 * image is assigned. Update then repositions the line every frame, in the editor too.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
  [ExecuteInEditMode]
  [RequireComponent(typeof(Image))]
  public class HpGaugeBoundary : MonoBehaviour {
    private Image boudaryLine;
    [SerializeField]
    private Image linkedImage;

    private void Awake() {
      boudaryLine = gameObject.GetComponent<Image>();
      if (linkedImage == null) {
        gameObject.SetActive(false);
      }
    }
    // Update is called once per frame
    void Update() {
      var fill = linkedImage.fillAmount;
      if (fill == 0 || fill == 1) {
        boudaryLine.enabled = false;
        return;
      }

      var height = linkedImage.rectTransform.sizeDelta.y;
      // Moves the line down from the top by fill times the linked image's height: a height of 200
      // with fill 0.25 puts it at y = -50.
      boudaryLine.rectTransform.SetAnchoredPosY(-height * fill);
      boudaryLine.enabled = true;
    }
  }
}
