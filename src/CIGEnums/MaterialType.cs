/*
 * Materials picked by name: secondary panel, its disabled look, and transparent UI.
 */
namespace CIGEnums
{
    public enum MaterialType
    {
        SecondaryPanel,
        SecondaryPanelDisabled,
        UITransparent
    }
}
