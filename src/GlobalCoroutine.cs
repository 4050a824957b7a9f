/*
 * Waits frame by frame until the object is destroyed or null, then invokes the callback.
 */
using System.Collections;
using UnityEngine;

public static class GlobalCoroutine
{
	public static IEnumerator WaitUntilNullCR(GameObject o, System.Action callback)
	{
		while(o != null)
		{
			yield return null;
		}

		callback();
	}
}
