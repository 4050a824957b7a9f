/*
 * Listener for Animator state enter and exit, and for a pose finishing, given that pose's hash.
 */
using UnityEngine;

namespace Belretec.Common
{
	public interface IAnimStateReportListener
	{
		void ReportStateEnter(AnimatorStateInfo stateInfo);

		void ReportStateExit(AnimatorStateInfo stateInfo);

		void ReportPoseFinish(AnimatorStateInfo stateInfo, int finishedHash);
	}
}
