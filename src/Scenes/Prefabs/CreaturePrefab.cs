using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// A creature that roams the island's locked land and runs from taps: a CIGMovingUnit (placed
    /// with SpawnAt, sent on with SetTargetLocation) with its Boid, animated by direction along
    /// the grid (North v-1, East u+1, South v+1, West u-1).
    /// </summary>
    public static class CreaturePrefab
    {
        public const string Name = "Creature";
        /// <summary>Cells a second.</summary>
        private const float Speed = 1f;

        public static CIGMovingUnit Build()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject(Name);
                SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
                renderer.sprite = TilePrefab.Sprite(Name, 40f, 30f, new Vector2(0.5f, 0f));
                renderer.sortingLayerName = "Walkers";
                Animator animator = go.AddComponent<Animator>();

                CIGAnimatedCreature creature = go.AddComponent<CIGAnimatedCreature>();
                creature.directions = new CIGAnimatedCreature.DirectionDefinition[]
                {
                    Direction(new Vector2(0f, -1f), Vehicle.Direction.North),
                    Direction(new Vector2(1f, 0f), Vehicle.Direction.East),
                    Direction(new Vector2(0f, 1f), Vehicle.Direction.South),
                    Direction(new Vector2(-1f, 0f), Vehicle.Direction.West)
                };
                SceneBuilder.SetField(creature, "spriteRenderer", renderer);
                SceneBuilder.SetField(creature, "animator", animator);

                CIGMovingUnit unit = go.AddComponent<CIGMovingUnit>();
                unit._animatedUnit = creature;
                unit._movementSpeed = Speed;
                go.AddComponent<Boid>();
                return go;
            });
            return prefab.GetComponent<CIGMovingUnit>();
        }

        private static CIGAnimatedCreature.DirectionDefinition Direction(Vector2 vector, Vehicle.Direction direction)
        {
            CIGAnimatedCreature.DirectionDefinition definition = new CIGAnimatedCreature.DirectionDefinition();
            definition.vectorDir = vector;
            definition.directionEnum = direction;
            return definition;
        }
    }
}
