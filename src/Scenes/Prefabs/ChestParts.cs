/*
 * Builds everything a Chest plays and shows, then hands each piece to the chest through SetField
 * under its field name. Add reuses or adds a Clickable and adds a gold CurrencyAnimationSource
 * that works in world position. It then builds five renderer parts at the given position, plus an
 * empty "Coins" object. Every part and the coins object is left inactive. Animation builds the
 * four animated parts, while idle is a plain renderer that the pling manager also draws from.
 */
using CIG;
using LanvoRix;
using Tweening;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// What every Chest plays and shows: its Clickable, the pling above it, the spot its gold
    /// flies from, and the parts of its animation (enter, idle, open with coins, close, exit), each
    /// a short one-shot placeholder animation; the parts other than enter start hidden.
    /// </summary>
    public static class ChestParts
    {
        /// <summary>
        /// These two sizes set every part renderer and both frames of each animation, so all parts
        /// cover the same area.
        /// </summary>
        private const float Width = 60f;
        private const float Height = 50f;

        /// <summary>
        /// rendererOrderToCopy: the renderer the chest is drawn just above. position: where the
        /// chest stands on its object.
        /// </summary>
        public static void Add(Chest chest, SpriteRenderer rendererOrderToCopy, Vector3 position)
        {
            GameObject go = chest.gameObject;
            // A Clickable already on the chest's object is reused rather than adding a second one.
            Clickable clickable = go.GetComponent<Clickable>();
            if (clickable == null)
            {
                clickable = go.AddComponent<Clickable>();
            }

            CurrencyAnimationSource source = go.AddComponent<CurrencyAnimationSource>();
            SceneBuilder.SetField(source, "_currencyType", CIGEnums.CurrencyAnimType.Gold);
            SceneBuilder.SetField(source, "_positionType", CIGEnums.CurrencyAnimPositionType.World);

            AnimatedSprite enter = Animation(go, "Enter", position);
            // Idle is a still renderer, not an AnimatedSprite, so it has a single sprite and no
            // frames.
            SpriteRenderer idle = TilePrefab.Part(go, "Idle", Width, Height, position);
            idle.gameObject.SetActive(false);
            AnimatedSprite open = Animation(go, "Open", position);
            GameObject coins = new GameObject("Coins");
            coins.transform.SetParent(go.transform, false);
            coins.SetActive(false);
            AnimatedSprite close = Animation(go, "Close", position);
            AnimatedSprite exit = Animation(go, "Exit", position);

            // The pling manager is given the idle renderer, so plings follow the resting chest.
            PlingManager plingManager = go.AddComponent<PlingManager>();
            SceneBuilder.SetField(plingManager, "_renderer", idle);

            SceneBuilder.SetField(chest, "_plingManager", plingManager);
            SceneBuilder.SetField(chest, "_currencyAnimationSource", source);
            SceneBuilder.SetField(chest, "_clickable", clickable);
            // The renderers are listed in enter, idle, open, close, exit order, the order the
            // chest's animation runs through.
            SceneBuilder.SetField(chest, "_chestRenderers", new SpriteRenderer[]
            {
                enter.GetComponent<SpriteRenderer>(), idle, open.GetComponent<SpriteRenderer>(), close.GetComponent<SpriteRenderer>(), exit.GetComponent<SpriteRenderer>()
            });
            SceneBuilder.SetField(chest, "_rendererOrderToCopy", rendererOrderToCopy);
            // The enter and exit tweeners sit on their own parts' objects and keep their default
            // settings, as no _animationTime is set here.
            SceneBuilder.SetField(chest, "_enterTweener", enter.gameObject.AddComponent<Tweener>());
            SceneBuilder.SetField(chest, "_enterAnimatedSprite", enter);
            SceneBuilder.SetField(chest, "_idleObject", idle.gameObject);
            SceneBuilder.SetField(chest, "_openAnimatedSprite", open);
            SceneBuilder.SetField(chest, "_coinParticles", coins);
            SceneBuilder.SetField(chest, "_closeAnimatedSprite", close);
            SceneBuilder.SetField(chest, "_exitTweener", exit.gameObject.AddComponent<Tweener>());
            SceneBuilder.SetField(chest, "_exitAnimatedSprite", exit);
        }

        /// <summary>Two frames played once when the part is shown.</summary>
        private static AnimatedSprite Animation(GameObject parent, string name, Vector3 position)
        {
            SpriteRenderer renderer = TilePrefab.Part(parent, name, Width, Height, position);
            AnimatedSprite animation = renderer.gameObject.AddComponent<AnimatedSprite>();
            SceneBuilder.SetField(animation, "_spriteRenderer", renderer);
            SceneBuilder.SetField(animation, "_sprites", new Sprite[]
            {
                TilePrefab.Sprite(name + "_0", Width, Height, new Vector2(0.5f, 0f)),
                TilePrefab.Sprite(name + "_1", Width, Height, new Vector2(0.5f, 0f))
            });
            SceneBuilder.SetField(animation, "_animationMode", CIGEnums.AnimationMode.Once);
            // Each animated part, enter included, is built inactive until the chest shows it.
            renderer.gameObject.SetActive(false);
            return animation;
        }
    }
}
