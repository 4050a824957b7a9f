/*
 * Carries an action that TitleSceneRoot runs after it opens the title entrance screen.
 */
namespace Belretec.Title
{
	public class TitleSceneArgument
	{
		public System.Action actionOnStart { get; private set; }

		protected TitleSceneArgument()
		{
		}

		public TitleSceneArgument(System.Action actionOnStart)
		{
			this.actionOnStart = actionOnStart;
		}
	}
}
