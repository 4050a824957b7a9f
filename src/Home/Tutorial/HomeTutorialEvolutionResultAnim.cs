/*
 * Plays the closing talk of the evolution tutorial and then moves tutorial progress on. The state
 * is set to ResourceCheck before the resource check in the title scene is started, so the stored
 * state already names the new stage when that flow begins.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Network.API.Models;
using Belretec.Tutorial;
using UnityEngine;

namespace Belretec.Home.Tutorial
{
    public class HomeTutorialEvolutionResultAnim : MonoBehaviour
    {
        private HomeTutorialAnimUtility util;
        
        public HomeTutorialEvolutionResultAnim(HomeTutorialAnimUtility util)
        {
            this.util = util;
        }
        
        public AnimationBlockLibrary.AnimationBlock CreateAnimation()
        {
            var all = new AnimationBlockLibrary.SequentialAnimationCollection();
            all.Add(util.Talk(3L));
            all.Add(GoNextTutorial);
            return all;
        }
        
        private void GoNextTutorial()
        {
            TutorialStatusStorage.Instance.UpdateState(TutorialState.ResourceCheck);
            TutorialProgressController.Instance.StartResourceCheckInTitleScene();
        }
    }
}
