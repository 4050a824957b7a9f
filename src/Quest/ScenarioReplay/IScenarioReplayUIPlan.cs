using System.Collections.Generic;

namespace Belretec.Quest.ScenarioReplay
{
    /// <summary>
    /// Contents of one scenario replay dialog: an optional header and its buttons in order.
    /// </summary>
    public interface IScenarioReplayUIPlan
    {
        bool Header { get; }
        string HeaderText { get; }
        List<IScenarioReplayButtonPlan> Buttons { get; }
    }
}
