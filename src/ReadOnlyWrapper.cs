/*
 * Makes this object mimic another tile object by copying its GridTile settings, sprite renderer
 * and animated sprite into components this object already holds. WrapAround drives the copying. An
 * object without a GridTile leaves everything unchanged, and a missing source renderer or
 * animation disables the matching local component.
 */
using CIG;
using LanvoRix;
using UnityEngine;

public class ReadOnlyWrapper : MonoBehaviour
{
    private void CopyGridTile(GridTile gridTile, GridTile original)
    {
        gridTile.gridSizeU = original.gridSizeU;
        gridTile.gridSizeV = original.gridSizeV;
        gridTile.canMirror = original.canMirror;
        gridTile.offset = original.offset;
        gridTile.orderOffset = original.orderOffset;
        gridTile.fixedOrder = original.fixedOrder;
        gridTile.requiredGridType = original.requiredGridType;
        gridTile.canHide = original.canHide;
    }

    private void CopySpriteRenderer(SpriteRenderer spriteRenderer, SpriteRenderer original)
    {
        // Disabling the renderer when there is no source hides whatever an earlier wrap left
        // behind.
        if (original != null)
        {
            spriteRenderer.enabled = true;
            spriteRenderer.sprite = original.sprite;
            spriteRenderer.color = original.color;
            // Reading sharedMaterial avoids creating a separate material instance on the original
            // renderer.
            spriteRenderer.material = original.sharedMaterial;
        }
        else
        {
            spriteRenderer.enabled = false;
        }
    }

    private void CopyAnimatedSprite(MutableAnimatedSprite animatedSprite, AnimatedSprite original)
    {
        if (original != null)
        {
            animatedSprite.enabled = true;
            animatedSprite.SetFramesPerSecond(original.FPS);
            animatedSprite.SetSprites(original.Sprites);
            animatedSprite.SetPlayOnStart(original.PlayOnStart);
            animatedSprite.SetAnimationMode(original.AnimationMode);
            animatedSprite.SetWaitAtEndSeconds(original.WaitAtEndSeconds);
        }
        else
        {
            animatedSprite.enabled = false;
        }
    }

    public void WrapAround(GameObject original)
    {
        GridTile component = original.GetComponent<GridTile>();
        if (component == null)
        {
            return;
        }
        this.CopyGridTile(this._tile, component);
        // The sprite renderer comes from the GridTile's own reference, while the animation is
        // looked up on the original root object.
        this.CopySpriteRenderer(this._mainSpriteRenderer, component.spriteRenderer);
        this.CopyAnimatedSprite(this._mainAnimatedSprite, original.GetComponent<AnimatedSprite>());
    }

    [SerializeField]
    private SpriteRenderer _mainSpriteRenderer;

    [SerializeField]
    private MutableAnimatedSprite _mainAnimatedSprite;

    [SerializeField]
    private GridTile _tile;
}
