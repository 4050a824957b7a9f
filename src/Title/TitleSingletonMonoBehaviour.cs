using Belretec.Common;
using UnityEngine;

namespace Belretec.Title
{
	/// <summary>
	/// A marker for singletons scoped to the title scene.
	/// </summary>
	public interface ITitleSingletonMonoBehaviour : ISingletonSceneObject
	{
	}

	/// <summary>
	/// Scene-scoped singleton base that also tags the type as a title singleton.
	/// </summary>
	public abstract class TitleSingletonMonoBehaviour<T> : OneSceneSingletonMonoBehaviour<T>, ITitleSingletonMonoBehaviour where T : TitleSingletonMonoBehaviour<T>
	{
	}
}
