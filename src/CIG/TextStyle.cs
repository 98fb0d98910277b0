using System;
using UnityEngine;
using UnityEngine.UI;

namespace CIG {
	/// <summary>
	/// The UI text styles used in the game.
	/// </summary>
	public class TextStyle {
		/// <summary>
		/// Constructs a new text style.
		/// </summary>
		/// <param name="name">The name of the text style.</param>
		/// <param name="textHexColor">The color of the text.</param>
		public TextStyle(String name, String textHexColor) {
			// This style carries only a colour. TextSize null leaves the font size unchanged,
			// EffectHexColor stays null and EffectDistance stays zero.
			this.Name = name;
			this.TextHexColor = textHexColor;
			this.TextSize = null;
			this.Effect = TextEffect.None;
		}

		/// <summary>
		/// Constructs a new text style.
		/// </summary>
		/// <param name="name">The name of the text style.</param>
		/// <param name="textHexColor">The color of the text.</param>
		/// <param name="textSize">The text size.</param>
		public TextStyle(String name, String textHexColor, int textSize) {
			// This style sets colour and size but no effect. EffectHexColor stays null and
			// EffectDistance stays zero.
			this.Name = name;
			this.TextHexColor = textHexColor;
			this.TextSize = textSize;
			this.Effect = TextEffect.None;
		}

		/// <summary>
		/// Constructs a new text style.
		/// </summary>
		/// <param name="name">The name of the text style.</param>
		/// <param name="textHexColor">The color of the text.</param>
		/// <param name="textSize">The text size.</param>
		/// <param name="effect">The effect on the text (i.e. shadow or outline).</param>
		/// <param name="effectHexColor">The color of the effect.</param>
		/// <param name="effectDistance">The distance the effect should be from the text.</param>
		public TextStyle(String name, String textHexColor, int? textSize, TextEffect effect, String effectHexColor, Vector2 effectDistance) {
			// textSize may be null to keep the font size of the target text. Effect is stored for
			// callers, but ApplyTo does not read it.
			this.Name = name;
			this.TextHexColor = textHexColor;
			this.TextSize = textSize;
			this.Effect = effect;
			this.EffectHexColor = effectHexColor;
			this.EffectDistance = effectDistance;
		}

		/// <summary>
		/// Gets the title text style.
		/// </summary>
		public static readonly TextStyle Header = new TextStyle("Header", "#2bc4a1", 40, TextEffect.Shadow, "#007056", new Vector2(0.0f, -1.0f));
		/// <summary>
		/// Gets the white 30 point text style.
		/// </summary>
		public static readonly TextStyle SecondaryTextWhiteThirty = new TextStyle("Secondary Text White (30pt)", "#ffffff", 30, TextEffect.Shadow, "#006f49", new Vector2(0.0f, -2.0f));
		/// <summary>
		/// Gets the white 22 point text style.
		/// </summary>
		public static readonly TextStyle SecondaryTextWhiteTwentyTwo = new TextStyle("Secondary Text White (22pt)", "#ffffff", 22, TextEffect.Shadow, "#006f49", new Vector2(0.0f, -2.0f));
		/// <summary>
		/// Gets the white 18 point text style.
		/// </summary>
		public static readonly TextStyle SecondaryTextWhiteEighteen = new TextStyle("Secondary Text White (18pt)", "#ffffff", 18, TextEffect.Shadow, "#006f49", new Vector2(0.0f, -2.0f));
		/// <summary>
		/// Gets the white 30 point outline text style.
		/// </summary>
		public static readonly TextStyle WhiteOutlinedThirty = new TextStyle("White Outlined (30pt)", "#ffffff", 30, TextEffect.Outline, "#585858", new Vector2(0.5f, -0.5f));
		/// <summary>
		/// Gets the white 22 point text style.
		/// </summary>
		public static readonly TextStyle WhiteOutlinedTwentyTwo = new TextStyle("White Outlined (22pt)", "#ffffff", 22, TextEffect.Outline, "#585858", new Vector2(0.5f, -0.5f));
		/// <summary>
		/// Gets the white 18 point text style.
		/// </summary>
		public static readonly TextStyle WhiteOutlinedEighteen = new TextStyle("White Outlined (18pt)", "#ffffff", 18, TextEffect.Outline, "#585858", new Vector2(0.5f, -0.5f));
		/// <summary>
		/// Gets the orange 30 point text style.
		/// </summary>
		public static readonly TextStyle OrangeThirty = new TextStyle("Orange (30pt)", "#ff9c3c", 30, TextEffect.Shadow, "#B7143A", new Vector2(0.0f, -1.0f));
		/// <summary>
		/// Gets the orange 22 point text style.
		/// </summary>
		public static readonly TextStyle OrangeTwentyTwo = new TextStyle("Orange (22pt)", "#ff9c3c", 22, TextEffect.Shadow, "#B7143A", new Vector2(0.0f, -1.0f));
		/// <summary>
		/// Gets the orange 18 point text style.
		/// </summary>
		public static readonly TextStyle OrangeEighteen = new TextStyle("Orange (18pt)", "#ff9c3c", 18, TextEffect.Shadow, "#B7143A", new Vector2(0.0f, -1.0f));
		/// <summary>
		/// Gets the blue 30 point text style.
		/// </summary>
		public static readonly TextStyle BlueLagoonThirty = new TextStyle("Blue Lagoon (30pt)", "#006c70", 30);
		/// <summary>
		/// Gets the blue 22 point text style.
		/// </summary>
		public static readonly TextStyle BlueLagoonTwentyTwo = new TextStyle("Blue Lagoon (22pt)", "#006c70", 22);
		/// <summary>
		/// Gets the blue 18 point text style.
		/// </summary>
		public static readonly TextStyle BlueLagoonEighteen = new TextStyle("Blue Lagoon (18pt)", "#006c70", 18);
		/// <summary>
		/// Gets the blue 22 point text style.
		/// </summary>
		public static readonly TextStyle SecondaryBlueTwentyTwo = new TextStyle("Secondary Blue (22pt)", "#2bc4a1", 22);
		/// <summary>
		/// Gets the blue 18 point text style.
		/// </summary>
		public static readonly TextStyle SecondaryBlueEighteen = new TextStyle("Secondary Blue (18pt)", "#2bc4a1", 18);
		/// <summary>
		/// Gets the timer 30 point text style.
		/// </summary>
		public static readonly TextStyle TimerThirty = new TextStyle("Timer (30pt)", "#ffffff", 30, TextEffect.Outline, "#006f49", new Vector2(2.0f, 2.0f));
		/// <summary>
		/// Gets the timer 22 point text style.
		/// </summary>
		public static readonly TextStyle TimerTwentyTwo = new TextStyle("Timer (22pt)", "#ffffff", 22, TextEffect.Outline, "#006f49", new Vector2(2.0f, 2.0f));
		/// <summary>
		/// Gets the red button 22 point text style.
		/// </summary>
		public static readonly TextStyle RedButtonTwentyTwo = new TextStyle("Red Button (22pt)", "#ffffff", 22, TextEffect.Shadow, "#6F0000", new Vector2(2.0f, -2.0f));
		/// <summary>
		/// Gets the white 30 point outlined star text style.
		/// </summary>
		public static readonly TextStyle OrangeStarTextWhiteThirty = new TextStyle("Secondary Text White (30pt)", "#ffffff", 30, TextEffect.Outline, "#e38a29", new Vector2(0.5f, 0.5f));
		/// <summary>
		/// Gets the tabs 22 pressed text style.
		/// </summary>
		public static readonly TextStyle TabPressed = new TextStyle("Tab Pressed", "#06602CFF", 22, TextEffect.Shadow, "#00000000", new Vector2(0.0f, -2.0f));
		/// <summary>
		/// Gets the tabs 22 unpressed text style.
		/// </summary>
		public static readonly TextStyle TabUnpressed = new TextStyle("Tab Unpressed", "#FFFFFFFF", 22, TextEffect.Shadow, "#00000080", new Vector2(0.0f, -2.0f));

		/// <summary>
		/// Gets the name of the text style.
		/// </summary>
		public String Name { get; private set; }
		/// <summary>
		/// Gets the color of the text in HEX code.
		/// </summary>
		public String TextHexColor { get; private set; }
		/// <summary>
		/// Gets the text size.
		/// </summary>
		public int? TextSize { get; private set; }
		/// <summary>
		/// Gets the effect applied on the text (i.e. shadow or outline on the text).
		/// </summary>
		public TextEffect Effect { get; private set; }
		/// <summary>
		/// Gets the color of the effect in HEX code.
		/// </summary>
		public String EffectHexColor { get; private set; }
		/// <summary>
		/// Gets the distance to set the text.
		/// </summary>
		public Vector2 EffectDistance { get; private set; }

		/// <summary>
		/// Applys the text style to a given text.
		/// </summary>
		/// <param name="text">The text to apply.</param>
		public void ApplyTo(Text text) {
			if (text == null) {
				Debug.LogError("Text component is null.");
				return;
			}

			Color color;
			// HTML forms such as #RRGGBB and #RRGGBBAA are accepted. For example, #00000080 is
			// black with alpha 128/255, about 0.5, and #00000000 is fully transparent.
			bool converted = ColorUtility.TryParseHtmlString(this.TextHexColor, out color);
			if (!converted) {
				Debug.LogErrorFormat("Cannot parse HEX: {0} to a Color.", this.TextHexColor);
				// A colour that fails to parse leaves the text untouched, so the font size is not
				// applied either.
				return;
			}
			text.color = color;
			// A null size means the font size set on the component is kept.
			if (this.TextSize != null) {
				text.fontSize = this.TextSize.Value;
			}
		}

		/// <summary>
		/// Apply the text style to a given text with the effect.
		/// </summary>
		/// <param name="text">The text to style.</param>
		/// <param name="effect">The string effect (i.e. shadow or outline).</param>
		public void ApplyTo(Text text, Shadow effect) {
			// The text is styled first. ApplyEffect still runs if the text colour failed to parse,
			// because that failure only returns from ApplyTo.
			this.ApplyTo(text);
			// Outline derives from Shadow in UnityEngine.UI, so the caller decides whether a
			// Shadow or an Outline component receives the colour and distance.
			this.ApplyEffect(effect);
		}

		/// <summary>
		/// Applys the effect on the style to a given effct.
		/// </summary>
		/// <param name="effect">The effect.</param>
		private void ApplyEffect(Shadow effect) {
			// This method uses only EffectHexColor and EffectDistance, so a style made without an
			// effect has no effect colour to set here.
			if (effect == null) {
				Debug.LogError("Shadow component is null.");
				return;
			}

			Color color;
			bool converted = ColorUtility.TryParseHtmlString(this.EffectHexColor, out color);
			if (!converted) {
				Debug.LogErrorFormat("Cannot parse HEX: {0} to a Color.", this.EffectHexColor);
				return;
			}
			effect.effectColor = color;
			// In UI space x points right and y points up, so (0, -2) draws a shadow 2 units below
			// the text and (2, -2) puts it below and to the right.
			effect.effectDistance = this.EffectDistance;
		}

		/// <summary>
		/// The text effects.
		/// </summary>
		public enum TextEffect {
			/// <summary>
			/// No text effect (i.e. just the normal plain text).
			/// </summary>
			None,
			/// <summary>
			/// Shadow text effect.
			/// </summary>
			Shadow,
			/// <summary>
			/// Outline text effect.
			/// </summary>
			Outline
		}
	}
}
