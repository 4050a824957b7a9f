/*
 * A button that opens a web page by calling Open on the OpenWebButton required on the same object.
 * Start replaces any click listeners with that call, and the null check skips the call if Awake
 * did not find the component.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using Belretec.Common.UI.Support;

namespace Belretec.Title
{
    [RequireComponent(typeof(OpenWebButton))]
    public class UserPolicyButton : ButtonEventTrigger
    {
        OpenWebButton openWebButton;

        protected override void Awake()
        {
            openWebButton = GetComponent<OpenWebButton>();
        }

        protected override void Start()
        {
            Init();
        }

        void Init()
        {
            onClick.RemoveAllListeners();
            onClick.AddListener(Open);
        }

        void Open()
        {
            if (openWebButton != null)
            {
                openWebButton.Open();
            }
        }
    }
}
