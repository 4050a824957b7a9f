/*
 * One interface over a marionette's two ids, its queue of MarionetteChild steps, and its body,
 * voice, position, pose, angle, variables and parameters parts.
 */
using System;

namespace Belretec.Island.Marionettes
{
    /// <summary>
    /// What the behaviour steps, parts and demeanors may reach of a marionette.
    /// </summary>
    public interface IMarionetteAccessor
    {
        long CardId { get; }
        long MarionetteId { get; }
        MarionetteChild CurrentChild { get; }
        /// <summary>
        /// The optional callback, null by default, is typed on the queued step type TChild.
        /// </summary>
        TChild EnqueueChild<TChild>(Action<TChild> setParameterFunction = null) where TChild : MarionetteChild;
        void ClearQueue();
        MarionetteBody Body { get; }
        MarionetteVoice Voice { get; }
        MarionetteVirtualPosition VirtualPosition { get; }
        MarionetteRealPosition RealPosition { get; }
        MarionettePose Pose { get; }
        MarionetteAngle Angle { get; }
        MarionetteVariables Variables { get; }
        MarionetteParameters Parameters { get; }
    }
}
