using UnityEngine;

using Camera = UnityEngine.Camera;

namespace Sor2NewEra
{
	/// <summary>
	/// An export class to allow getting the UI Camera from anywhere
	/// in a more convenient way than Camera.current when dealing with that camera.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class UICameraLocator : MonoBehaviour
	{
	    // The camera
	    private Camera camera;

		// Singleton
		private static UICameraLocator instance;

		// Public getter
		public static Camera Camera => instance?.camera;

		private void Awake()
	    {
			// Only one UI camera is tracked; a later one replaces the earlier.
			instance = this;
			this.camera = this.GetComponent<Camera>();
	    }

		/// <summary>
		/// Clearing the reference makes Camera return null instead of a destroyed camera.
		/// </summary>
		private void OnDestroy()
		{
			instance = null;
		}
	}
}
