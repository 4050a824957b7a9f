using System;
using System.Collections;
using UnityEngine;

namespace Belretec.Quest.ScenarioReplay
{
    /// <summary>
    /// One button of the scenario replay dialog: whether it can be pressed, what a press does and
    /// its image.
    /// </summary>
    public interface IScenarioReplayButtonPlan
    {
        bool Enabled { get; }

        void OnClick(Action onStart, Action onFinish);

        IEnumerator LoadButtonImage(Action<Sprite> callback);
    }
}
