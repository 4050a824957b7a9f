/*
 * Moves the object to the last sibling slot on every enable, drawing it above its UI siblings.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour {
    void OnEnable() {
        transform.SetAsLastSibling();
    }
}
