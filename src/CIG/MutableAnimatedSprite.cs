/*
 * Sprite animation that shows each frame by assigning it to a linked SpriteRenderer.
 * MutableAnimatedSprite lets code overwrite the inherited frames, frame rate, play-on-start flag,
 * animation mode and end wait after the component exists.
 */
using UnityEngine;

namespace CIG
{
	public class MutableAnimatedSprite : AnimatedSprite
	{
		public void SetFramesPerSecond(float framesPerSecond)
		{
			_framesPerSecond = framesPerSecond;
		}
		
		public void SetSprites(Sprite[] sprites)
		{
			_sprites = sprites;
		}
		
		public void SetPlayOnStart(bool playOnStart)
		{
			_playOnStart = playOnStart;
		}
		
		public void SetAnimationMode(CIGEnums.AnimationMode animationMode)
		{
			_animationMode = animationMode;
		}
		
		public void SetWaitAtEndSeconds(float waitAtEndSeconds)
		{
			_waitAtEndSeconds = waitAtEndSeconds;
		}
	}
	
	public class AnimatedSprite : AnimatedSpriteBase
	{
		[SerializeField]
		private SpriteRenderer _spriteRenderer;
		
		/// <summary>
		/// UpdateSprite needs _spriteRenderer linked in the inspector. Awake only logs a warning
		/// when it is missing and does not disable the component.
		/// </summary>
		void Awake()
		{
			if (_spriteRenderer == null)
			{
				Debug.LogWarningFormat ("Did you forget to link the SpriteRenderer for '{0}'?", name);
			}
		}
		
		protected override void UpdateSprite (Sprite sprite)
		{
			_spriteRenderer.sprite = sprite;
		}
	}
}
