using UnityEngine.UI;
using UnityEngine;

namespace Belretec.Common
{
	public class FPSCounter: MonoBehaviour
	{
		public Text textDisplay;
		
		//Frames per second
		public float updateInterval = 0.5f;
		/// <summary>
		/// Thresholds in FPS. Values below redUpTo show red, values below yellowUpTo show yellow,
		/// and the rest show green.
		/// </summary>
		public float redUpTo;
		public float yellowUpTo;
		
		private float accum; 	// FPS accumulated over the interval
		private int frames; 	// Frames drawn over the interval
		private float timeleft;	// Left time for current interval
		
		void Start()
		{
			timeleft = updateInterval;
		}
		
		void Update()
		{
			timeleft -= Time.deltaTime;
			// Adds the instantaneous rate. For example, with timeScale 1 and deltaTime 0.02, this
			// adds 50.
			accum += Time.timeScale/Time.deltaTime;
			++frames;
			
			// Interval ended - update GUI text and start new interval
			if( timeleft <= 0.0 )
			{
				// display two fractional digits (f2 format)
				float fps = accum/frames;
				string format = System.String.Format("{0:F2} FPS",fps);
				textDisplay.text = format;
				
				if (fps < redUpTo) {
					textDisplay.color = Color.red;
				} else if (fps < yellowUpTo) {
					textDisplay.color = Color.yellow;
				} else {
					textDisplay.color = Color.green;
				}
				
				// The interval restarts from its full length, and any overshoot past zero is
				// discarded.
				timeleft = updateInterval;
				accum = 0.0F;
				frames = 0;
			}
		}
	}
}
