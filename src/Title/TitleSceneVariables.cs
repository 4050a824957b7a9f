/*
 * Holds the title flow's shared state: a user id with change events and four TitleProcedureState
 * fields, each starting Empty, that TitleSceneFacade reads and updates to skip steps already
 * checked or finished.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Title
{
	public class TitleSceneVariables : MonoBehaviour
    {
		private VariableWithChangingEvent<long> userId = new VariableWithChangingEvent<long>();
		public VariableWithChangingEvent<long> UserId { get { return userId; } }

		[HideInInspector]
		public TitleProcedureState userPolicyAccepted = TitleProcedureState.Empty;
		[HideInInspector]
		public TitleProcedureState preloadAssetsDownloaded = TitleProcedureState.Empty;
		[HideInInspector]
		public TitleProcedureState tutorialAssetsDownloaded = TitleProcedureState.Empty;
		[HideInInspector]
		public TitleProcedureState assetsDownloaded = TitleProcedureState.Empty;
	}
}
