/*
 * Canvas stacking modes, and an assembly-internal stack contract with push, pop, peek and replace
 * over UICanvasBehaviour.
 */
using UnityEngine;

namespace Belretec.Common.UI.UICanvas
{
	public enum CanvasStackMode
	{
		CameraMode,
		CameraModePopup,
		OverlayMode
	}

	internal interface InternalCanvasStackBase
	{
		void Push(UICanvasBehaviour canvasBehaviour);

		UICanvasBehaviour Pop();

		UICanvasBehaviour Peek();

		void Replace(UICanvasBehaviour canvasBehaviour);
	}
}
