/*
 * Holds the inspector references to the modal blocker's touch trigger and image.
 */
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Home.Tutorial
{
    public class ModalPanel : MonoBehaviour
    {
        [SerializeField] public SingleTouchEventTrigger eventTrigger;
        [SerializeField] public Image panel;
    }
}
