namespace Scenes
{
    public static class IslandBuilder
    {
        public static void Build(GameSceneContext context)
        {
        }
    }
}
