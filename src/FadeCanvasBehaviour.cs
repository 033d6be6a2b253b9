using System;

using UnityEngine;
using UnityEngine.UI;

namespace Sor2NewEra
{
	/// <summary>
	/// A Canvas Behaviour to fade in/out the view.
	/// </summary>
	public class FadeCanvasBehaviour : MonoBehaviour
	{
		private Image image;

		/// <summary>
		/// Serialized so the starting alpha can be set per instance; the blocker image is created
		/// with it, so 1 starts black and 0 starts clear.
		/// </summary>
		[SerializeField]
		private float targetAlpha;

		private Action onFadeEndAction;

		private float fadeSpeedMultiplier;

		// Public properties
		public bool IsFading => this.image.color.a != this.targetAlpha;
		/// <summary>
		/// True while the image is partly or fully dark and the target is full black, including
		/// once a fade out has finished.
		/// </summary>
		public bool IsDarkening => (this.image.color.a > 0.0f) && (this.targetAlpha == 1.0f);
		/// <summary>
		/// Only true when no fade is running and the image is fully transparent.
		/// </summary>
		public bool IsVisible => !this.IsFading && (this.image.color.a == 0.0f);

		private void Awake()
		{
			// Look up the parent canvas
			this.GetComponentInParent<Canvas>();

			// Create the blocker component
			this.InitializeScreenBlocker();
		}

		/// <summary>
		/// Initializes a blocker image covering the whole screen.
		/// </summary>
		private void InitializeScreenBlocker()
		{
			// The Image is added at runtime, so every other member assumes Awake has already run
			// and this field is set.
			this.image = this.gameObject.AddComponent<Image>();
			this.image.material = new Material(Shader.Find("UI/Default"));
			this.image.color = new Color(0.0f, 0.0f, 0.0f, this.targetAlpha);

			RectTransform transform = this.image.rectTransform;
			transform.anchorMin = new Vector2(0.0f, 0.0f);
			transform.anchorMax = new Vector2(1.0f, 1.0f);
			transform.pivot = new Vector2(0.5f, 0.5f);
		}

		/// <summary>
		/// Resets the screen fader.
		/// </summary>
		public void Reset(float alpha = 1.0f)
		{
			// Call action first
			if (this.onFadeEndAction != null)
			{
				// The pending action is cleared before it is invoked, so an action that starts a
				// new fade cannot be dropped or run twice.
				Action oldAction = this.onFadeEndAction;
				this.onFadeEndAction = null;
				oldAction();
			}

			// Set values
			this.targetAlpha = alpha;
			Color color = this.image.color;
			color.a = alpha;
			this.image.color = color;
		}

		/// <summary>
		/// The fade screen will gradually turn invisible. The onFadeInAction will be called immediately if the screen is already invisible.
		/// </summary>
		/// <param name="onFadeInAction">Action to call when the fade in is over.</param>
		/// <param name="fadeTimeMultiplier">Speed multiplier of the fade process.</param>
		public void FadeIn(Action onFadeInAction = null, float fadeTimeMultiplier = 1.0f)
		{
			this.Fade(0.0f, onFadeInAction, fadeTimeMultiplier);
		}

		/// <summary>
		/// The fade screen will gradually turn pitch black. The onFadeOutAction will be called immediately if the screen is already black.
		/// </summary>
		/// <param name="onFadeOutAction">Action to call when the fade out is over.</param>
		/// <param name="fadeTimeMultiplier">Speed multiplier of the fade process.</param>
		public void FadeOut(Action onFadeOutAction = null, float fadeTimeMultiplier = 1.0f)
		{
			this.Fade(1.0f, onFadeOutAction, fadeTimeMultiplier);
		}

		// Private functions

		private void Fade(float targetAlpha, Action onFadeEndAction = null, float fadeSpeedMultiplier = 1.0f)
		{
			// Start fading and save the action
			// A previous fade's action is run now, as if that fade had finished, before the new
			// target takes over.
			while (this.onFadeEndAction != null)
			{
				Action oldAction = this.onFadeEndAction;
				this.onFadeEndAction = null;
				oldAction();
			}
			this.targetAlpha = targetAlpha;

			// Exact float comparison; Update snaps alpha to the target when a fade ends, so this
			// holds once a fade has completed.
			if (this.image.color.a == targetAlpha)
			{
				// If the current alpha is the target alpha, the action will be called immediately
				if (onFadeEndAction != null)
				{
					onFadeEndAction();
				}
			}
			else
			{
				// The speed is only stored when a fade will actually run. At multiplier 1, a full
				// 0 to 1 fade takes about one second.
				this.fadeSpeedMultiplier = fadeSpeedMultiplier;
				this.onFadeEndAction = onFadeEndAction;
			}
		}

		private void Update()
		{
			// Check fading status
			if (this.image.color.a == this.targetAlpha)
			{
				return;
			}

			// Perform the fade
			Color color = this.image.color;

			if (this.image.color.a < this.targetAlpha)
			{
				// Fade in
				color.a = this.image.color.a + (Time.deltaTime * this.fadeSpeedMultiplier);

				// The overshoot is clamped to the target so the exact-equality checks elsewhere
				// see the fade as finished.
				if (color.a >= this.targetAlpha)
				{
					color.a = this.targetAlpha;
					this.image.color = color;

					// Cleared before invoking so the callback may start another fade without it
					// being overwritten afterwards.
					Action oldAction = this.onFadeEndAction;
					this.onFadeEndAction = null;
					oldAction?.Invoke();

					return;
				}
			}
			else
			{
				// Fade out
				color.a = this.image.color.a - (Time.deltaTime * this.fadeSpeedMultiplier);

				if (color.a <= this.targetAlpha)
				{
					color.a = this.targetAlpha;
					this.image.color = color;

					Action oldAction = this.onFadeEndAction;
					this.onFadeEndAction = null;
					oldAction?.Invoke();

					return;
				}
			}

			this.image.color = color;
		}
	}
}
