using LanvoRix;
using UnityEngine;

namespace QUAMEZA.ExtensionMethods
{
    public static class Extensions
    {
        // Aligns a child object onto the parent using alignment in one of the cardinal
        // directions using the parent's sprite alignment as reference.
        public static void AttachChildTransform(this GameObject parent, GameObject child, SpriteAlignment alignment = SpriteAlignment.Custom)
        {
            child.transform.parent = parent.transform;
            // The small negative z places the child in front of the parent sprite.
            var position = new Vector3(0, 0, -0.0001f); //Zsorting should be slightly translated so that the attachment sorts in font of its attachee sprite
            var sprite = parent.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                // Offsets are half the texture width or height in texture pixels, measured from a
                // bottom-centre origin; for example, TopRight on a 64×32 texture gives (32, 32).
                if (alignment == SpriteAlignment.BottomRight || alignment == SpriteAlignment.RightCenter || alignment == SpriteAlignment.TopRight)
                {
                    position.x = 0.5f * sprite.sprite.texture.width;
                }
                if (alignment == SpriteAlignment.BottomLeft || alignment == SpriteAlignment.LeftCenter || alignment == SpriteAlignment.TopLeft)
                {
                    position.x = -0.5f * sprite.sprite.texture.width;
                }
                if (alignment == SpriteAlignment.TopRight || alignment == SpriteAlignment.TopCenter || alignment == SpriteAlignment.TopLeft)
                {
                    position.y = sprite.sprite.texture.height;
                }
                if (alignment == SpriteAlignment.LeftCenter || alignment == SpriteAlignment.Center || alignment == SpriteAlignment.RightCenter)
                {
                    position.y = 0.5f * sprite.sprite.texture.height;
                }
            }
            child.transform.localPosition = position;
        }

        // Keeps the object (Self) or its whole hierarchy from the root (Root) across scene loads.
        public static void DontDestroyObjectOnLoad(this MonoBehaviour behaviour, CIGEnums.DontDestroyObjectOnLoadMode mode)
        {
            GameObject target = (mode == CIGEnums.DontDestroyObjectOnLoadMode.Root) ? behaviour.transform.root.gameObject : behaviour.gameObject;
            Object.DontDestroyOnLoad(target);
        }

        // Puts the items in a random order (Fisher-Yates).
        public static void Shuffle<T>(this System.Collections.Generic.IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
