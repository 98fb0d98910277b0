/*
 * Shows a level number on a grid tile icon by setting its label to the localized text of that
 * integer.
 */
using UnityEngine;
using IXBERO.Storage;
using LanvoRix;
using CIG.Translation;

public class LevelGridTileIcon : GridTileIcon 
{
    #region Serialized Variables

    [SerializeField]
    LocalizedText _levelLabel;

    #endregion Serialized Variables

    public void SetLevel(int level)
    {
        _levelLabel.LocalizedString = Localization.Integer(level);
    }
}
