using System.Collections;

namespace CIG
{
    /// <summary>
    /// Loads the Game scene.
    /// </summary>
    public class GameSceneRequest : SceneRequest
    {
        #region Public properties
        /// <summary>
        /// Returns the scene name.
        /// </summary>
        public override string SceneName
        {
            get { return "Game"; }
        }

        /// <summary>
        /// Gets the loading weight.
        /// </summary>
        public override float LoadingWeight
        {
            // This request's share of the combined loading progress.
            get { return 0.4f; }
        }
        #endregion

        #region SceneRequest implementation
        /// <summary>
        /// Coroutine that runs during scene load, after the scene has been activated.
        /// </summary>
        public override IEnumerator LoadDuringSceneSwitch()
        {
            // Waits one frame after activation, then reports full progress and completion at once.
            yield return null;

            Progress = 1f;
            HasCompleted = true;
        }
        #endregion
    }
}
