using System.Collections;
using AnimationBlockLibrary;
using UnityEngine;

/// <summary>
/// Animation blocks run on a MonoBehaviour: a coroutine, or a plain wait.
/// </summary>
public static class AnimationBlockExtensions
{
    public static AnimationBlock CoroutineAnimation(this MonoBehaviour executor, IEnumerator animation)
    {
        return new CoroutineAnimation(executor, animation);
    }

    public static AnimationBlock WaitForSeconds(this MonoBehaviour executor, float seconds)
    {
        return new CoroutineAnimation(executor, Wait(seconds));
    }

    private static IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }
}
