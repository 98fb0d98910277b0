namespace Scenes
{
    public static class PopupBuilder
    {
        public static void Build(GameSceneContext context)
        {
        }
    }
}
