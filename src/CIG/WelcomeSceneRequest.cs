using System.Collections;

namespace CIG
{
    /// <summary>
    /// Loads the welcome scene, the one that holds CIGLoadingScreen.
    /// </summary>
    public class WelcomeSceneRequest : SceneRequest
    {
        public override string SceneName
        {
            get { return "Loading"; }
        }

        public override float LoadingWeight
        {
            get { return 0f; }
        }

        public override IEnumerator LoadDuringSceneSwitch()
        {
            yield return null;

            Progress = 1f;
            HasCompleted = true;
        }
    }
}
