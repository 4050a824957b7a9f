/*
 * Extension methods that keep the processing indicator up while a coroutine or an animation block
 * runs. Each one starts a processing entry before the work and finishes that entry after it.
 */
using System.Collections;

using Belretec.Common;
using Belretec.Common.UI;
using AnimationBlockLibrary;

public static class ProcessingIndicatorExtension
{
    public static IEnumerator WithLoading(this IEnumerator routine, object sender, string reason, bool shutTouch = true)
    {
        var controller = OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance;
        var info = controller.StartProcessing(sender, reason, shutTouch);
        // The routine runs through CoroutineRunner and this enumerator waits for it, so
        // FinishProcessing is reached only after the routine completes.
        yield return CoroutineRunner.Instance.SafeStartCoroutine(routine);
        controller.FinishProcessing(info);
    }

    public static IEnumerator WithLoading(this IEnumerator routine, object sender, bool shutTouch = true)
    {
        return routine.WithLoading(sender, string.Empty, shutTouch);
    }

    public static AnimationBlock WithLoading(this AnimationBlock animation, object sender, string reason, bool shutTouch = true)
    {
        var controller = OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance;
        // The entry starts when WithLoading is called, not when the returned block starts. The
        // sequence then finishes the entry after the animation.
        var info = controller.StartProcessing(sender, reason, shutTouch);
        SequentialAnimationCollection sequentialAnimationCollection = new SequentialAnimationCollection();
        sequentialAnimationCollection.Add(animation);
        sequentialAnimationCollection.Add(new SingleAnimation(() => controller.FinishProcessing(info)));
        return sequentialAnimationCollection;
    }

    public static AnimationBlock WithLoading(this AnimationBlock animation, object sender, bool shutTouch = true)
    {
        return animation.WithLoading(sender, string.Empty, shutTouch);
    }
}
