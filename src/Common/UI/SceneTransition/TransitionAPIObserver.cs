using Belretec.Network.API;

namespace Belretec.Common.UI.SceneTransition
{
    /// <summary>
    /// The API observer of a loading screen: it handles the errors of the calls made while a
    /// scene transition runs, and the screen stays up while its dialog is open.
    /// </summary>
    public class TransitionAPIObserver : InstantBasicAPIObserver
    {
    }
}
