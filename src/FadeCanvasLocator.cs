using UnityEngine;

namespace Sor2NewEra
{
	/// <summary>
	/// A Canvas Locator to fetch the most recent initialized fade canvas to use.
	/// </summary>
	public class FadeCanvasLocator : MonoBehaviour
	{
		[SerializeField]
		private FadeCanvasBehaviour canvas;
		/// <summary>
		/// The last FadeCanvasLocator to awake replaces any earlier one.
		/// </summary>
		private static FadeCanvasLocator instance;

		// Public getter
		public static FadeCanvasBehaviour Canvas => instance.canvas;

		private void Awake()
		{
			// Canvas throws if it is read before any locator has awoken, since instance is not
			// null-checked.
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}
}
