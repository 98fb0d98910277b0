namespace Scenes
{
    public static class HudBuilder
    {
        public static void Build(GameSceneContext context)
        {
        }
    }
}
