using UnityEngine;

namespace Belretec.Operation.UI
{
    /// <summary>
    /// Debug hook for opening operation UI from the editor or scene buttons.
    /// </summary>
    public class OperationUIDebugRoot : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OpenNewsDialog()
        {
            NewsPopup.OpenDialog(this.gameObject.scene);
        }

        /// <summary>
        /// Same directory name NewsPopup falls back to when no prefab is available.
        /// </summary>
        public string DialogDir()
        {
            return "Operation";
        }
    }
}
