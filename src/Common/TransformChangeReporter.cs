/*
 * Raises TransformChanged at most once per frame when its transform has changed. It clears Unity's
 * hasChanged flag first, so the next change is detected afresh.
 */
using System;
using UnityEngine;

namespace Belretec.Common
{
	public class TransformChangeReporter : MonoBehaviour
	{
		public event EventHandler<EventArgs> TransformChanged;

		void Update()
		{
			if (this.transform.hasChanged) {
				this.transform.hasChanged = false;
				if (TransformChanged != null) {
					TransformChanged(this, new EventArgs());
				}
			}
		}
	}
}
