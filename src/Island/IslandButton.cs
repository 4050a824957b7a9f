/*
 * Base button for the island scene. It adds the subclass click handler, turns off long press and
 * plays button sounds through the island sound root with a 0.1 argument. It also keeps the camera
 * from moving: while the button is held, a coroutine sets the camera director's immovable frame
 * count to 1 every frame.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    public abstract class IslandButton : ButtonEventTrigger
    {
        bool isDown = false;

        public override bool CanLongPress => false;

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(OnClickByIslandButton);
            OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.SetImmovableFrameCount(1);
        }

        protected abstract void OnClickByIslandButton();

        protected override void PointerDown(PointerEventData eventData)
        {
            isDown = true;
            // The coroutine ends on the first frame after PointerUp clears isDown.
            StartCoroutine(DontMoveCamera());
            base.PointerDown(eventData);
        }

        IEnumerator DontMoveCamera()
        {
            while (isDown)
            {
                OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.SetImmovableFrameCount(1);
                yield return null;
            }
        }

        protected override void PointerUp(PointerEventData eventData)
        {
            isDown = false;
            base.PointerUp(eventData);
        }

        protected override void PlayButtonSE(ISoundPlayable sound)
        {
            OneSceneSingletonMonoBehaviour<IslandSoundRoot>.Instance.PlaySELoadASync(sound, 0.1f);
        }
    }
}
