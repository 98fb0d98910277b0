/*
 * Base for a scene switch request: a subclass names the target scene and a loading weight, and
 * supplies a coroutine run during the switch that updates Progress and HasCompleted.
 */
namespace CIG
{
	using System.Collections;

	public abstract class SceneRequest
	{
		protected SceneRequest()
		{
			Progress = 0f;
			HasCompleted = false;
		}

		public abstract string SceneName { get; }

		public abstract IEnumerator LoadDuringSceneSwitch();

		public abstract float LoadingWeight { get; }

		public virtual string LoaderSceneName
		{
			get { return "Loading"; }
		}

		public float Progress { get; protected set; }

		public bool HasCompleted { get; protected set; }
	}
}
