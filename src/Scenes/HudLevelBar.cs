using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The HUD's level bar: the player's level and the XP earned towards the next level, kept up to
    /// date from the game state.
    /// </summary>
    public class HudLevelBar : MonoBehaviour
    {
        [SerializeField]
        private LocalizedText _levelLabel;
        [SerializeField]
        private LocalizedText _xpLabel;
        [SerializeField]
        private Slider _xpProgressBar;

        private void Start()
        {
            SingletonMonobehaviour<GameState>.Instance.ValueChangedEvent += OnGameStateValueChanged;
            UpdateLevel();
        }

        private void OnDestroy()
        {
            if (SingletonMonobehaviour<GameState>.IsAvailable)
            {
                SingletonMonobehaviour<GameState>.Instance.ValueChangedEvent -= OnGameStateValueChanged;
            }
        }

        private void OnGameStateValueChanged(string key, object oldValue, object newValue)
        {
            if (key == CIGGameState.BalanceKey || key == CIGGameState.LevelKey)
            {
                UpdateLevel();
            }
        }

        /// <summary>
        /// The progress runs from the XP of the current level to that of the next one, e.g. 40 XP
        /// between levels at 20 and 60 XP is half way. At the top level the bar is full and the
        /// label shows the XP alone.
        /// </summary>
        private void UpdateLevel()
        {
            CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
            if (gameState == null)
            {
                return;
            }

            int level = gameState.Level;
            decimal xp = gameState.Balance.GetValue(CIGGameState.XPCurrency);
            LevelDefinition[] levels = gameState.Levels;

            _levelLabel.LocalizedString = Localization.Integer(level);
            if (level >= 1 && level < levels.Length)
            {
                decimal from = levels[level - 1].XP;
                decimal to = levels[level].XP;
                _xpProgressBar.value = to > from ? Mathf.Clamp01((float)((xp - from) / (to - from))) : 1f;
                _xpLabel.LocalizedString = Localization.Concat(Localization.Integer(xp),
                                                               Localization.Literal("/"),
                                                               Localization.Integer(to));
            }
            else
            {
                _xpProgressBar.value = 1f;
                _xpLabel.LocalizedString = Localization.Integer(xp);
            }
        }
    }
}
