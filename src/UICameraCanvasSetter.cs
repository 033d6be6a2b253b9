using UnityEngine;

namespace Sor2NewEra
{
	/// <summary>
	/// A MonoBehaviour to be attached to Canvas GameObjects
	/// to assign the existing UICamera to the canvas's world camera property.
	/// </summary>
	[RequireComponent(typeof(Canvas))]
	public class UICameraCanvasSetter : MonoBehaviour
	{
		private Canvas canvas;

		private void Awake()
		{
			this.canvas = this.GetComponent<Canvas>();
		}

		/// <summary>
		/// Polled every frame because the UI camera may awake after this canvas; it is assigned
		/// once it becomes available.
		/// </summary>
		private void Update()
		{
			if (this.canvas.worldCamera == null)
			{
				this.canvas.worldCamera = UICameraLocator.Camera;
			}
		}
	}
}
