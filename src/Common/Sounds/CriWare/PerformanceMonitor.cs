/*
 * Shows CRI Atom memory use, CPU use and the loaded cue sheet count in UI Text fields. Update
 * refreshes them no more often than every minUpdateInterval seconds.
 */
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.Sounds.CriWare {
	public class PerformanceMonitor : MonoBehaviour {
		[SerializeField]
		Text memoryUsage;
		[SerializeField]
		Text cpuUsage;
		[SerializeField]
		Text cueSheetUsage;

		float lastMonitorTime;
		[SerializeField]
		float minUpdateInterval = 0.1f;
		
		void Update() {
			// Real time since startup is used, so the refresh rate ignores Time.timeScale.
			if (lastMonitorTime + this.minUpdateInterval < Time.realtimeSinceStartup) {
				this.UpdateMonitor();
				lastMonitorTime = Time.realtimeSinceStartup;
			}
		}

		void UpdateMonitor() {
			// 取得処理のため，ここにキャッシュはできない
			var memoryUsage = global::CriWare.GetAtomMemoryUsage();
			var cpuUsage = global::CriWare.GetAtomCpuUsage();
			var cueSheetUsage = SoundManager.Instance.GetLoadedCueSheetCount();
			// Dividing by 1000 turns 2,500,000 into 2500, which the format shows as "Memory: 2,500
			// KB".
			this.memoryUsage.text = "Memory: {0:#,0} KB".Fmt(memoryUsage/1000);
			this.cpuUsage.text = "CPU: {0}".Fmt(cpuUsage.average);
			this.cueSheetUsage.text = "{0} Sheets".Fmt(cueSheetUsage);
		}
	}
}
