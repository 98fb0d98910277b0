using CIG;
using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The display copy a read-only grid builds in place of each building (Grid.readOnlyWapper):
    /// a tile whose size, sprite and animation ReadOnlyWrapper.WrapAround copies from the
    /// building it shows.
    /// </summary>
    public static class ReadOnlyWrapperPrefab
    {
        public static ReadOnlyWrapper Build()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GridTile tile = TilePrefab.Create("ReadOnlyWrapper", 1, 1, (int)CIGEnums.SurfaceType.NONE);
                GameObject go = tile.gameObject;
                MutableAnimatedSprite animation = go.AddComponent<MutableAnimatedSprite>();
                SceneBuilder.SetField(animation, "_spriteRenderer", tile.spriteRenderer);
                animation.enabled = false;

                ReadOnlyWrapper wrapper = go.AddComponent<ReadOnlyWrapper>();
                SceneBuilder.SetField(wrapper, "_mainSpriteRenderer", tile.spriteRenderer);
                SceneBuilder.SetField(wrapper, "_mainAnimatedSprite", animation);
                SceneBuilder.SetField(wrapper, "_tile", tile);
                return go;
            });
            return prefab.GetComponent<ReadOnlyWrapper>();
        }
    }
}
