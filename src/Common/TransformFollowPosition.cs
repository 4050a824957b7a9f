/*
 * Copies the followed transform's world position onto this object every frame; followedTransform
 * must be assigned before Update runs.
 */
using UnityEngine;

namespace Belretec.Common
{
	public class TransformFollowPosition : MonoBehaviour
	{
		public Transform followedTransform;

		// Update is called once per frame
		void Update ()
		{
			if (transform.position != followedTransform.transform.position) {
				transform.position = followedTransform.transform.position;
			}
		}
	}
}
