using System;
using UnityEngine;

namespace AnimationBlockLibrary
{
	/// <summary>
	/// An animation collection that plays animation N+1 a set amount of time after animaiton N.  
	/// </summary>
	public class StaggeredAnimationCollection : AnimationCollection
	{
		private MonoBehaviour mb;
		private float staggerTime;

		private StaggeredAnimationCollection()
		{

		}

		public StaggeredAnimationCollection(MonoBehaviour monoBehaviour, float staggerTime)
			: this()
		{
			this.mb = monoBehaviour;
			this.staggerTime = staggerTime;
		}

		public override void Execute(Action callback = null)
		{
			// if there are no animations on this block return right away
			if (requests.Empty())
			{
				callback.SafeCall();
				return;
			}

			executing = true;
			var parallel = new ParallelAnimationCollection();
			var originalParrallel = parallel;
			// Each pass nests the next wait inside the previous parallel group, so child i starts
			// i*staggerTime after Execute: 0.5 s with three children starts them at 0, 0.5 and 1.0
			// s. The callback fires after all finish.
			for (int i = 0; i < requests.Count; i++)
			{
				var sequential = new SequentialAnimationCollection();

				parallel.Add(sequential);

				if (i > 0)
				{
					sequential.Add(mb.WaitForSeconds(staggerTime));
				}

				parallel = new ParallelAnimationCollection();
				sequential.Add(parallel);
				parallel.Add(requests[i]);
			}

			originalParrallel.Execute(() =>
			{
				executing = false;
				callback.SafeCall();
			});
		}
	}
}
