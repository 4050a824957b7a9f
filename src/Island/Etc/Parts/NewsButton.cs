/*
 * Opens the news popup dialog in the scene this object belongs to.
 */
using Belretec.Operation.UI;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class NewsButton : MonoBehaviour
    {
        public void Open()
        {
            NewsPopup.OpenDialog(gameObject.scene);
        }
    }
}
