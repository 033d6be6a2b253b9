/*
 * Charges and shoots the white ball from the keyboard. Holding a direction key makes strong_ rise
 * at 10 per second to 10, then fall back to 0, repeating, and the LINE object's y scale shows the
 * meter as strong_ × 10. Releasing the key sets the ball's velocity to strong_ in that key's
 * direction and resets the meter. Player disables this component during pause and game over.
 */
using FalcoEngine;

public class WhiteBoll : MonoBehaviour
{
	public float strong_ = 0f;
	/// <summary>
	/// Meter direction, shared by all four keys: 0 while charging, 1 while draining.
	/// </summary>
	private int maitnic;
	public GameObject line_;
	private int click_;
	private void Start()
	{
		strong_ = 0f;
		click_ = 0;
		line_ = GameObject.Find("LINE");
	}
	private void Update()
	{
		// For example, strong_ of 4 gives the line a y scale of 40.
		line_.transform.scale = new Vector3(line_.transform.scale.x, strong_ * 10f, line_.transform.scale.z);
		if (click_ == 0)
		{
			if (Input.GetKey(ScanCode.A) || Input.GetKey(ScanCode.Left))
			{
				if (maitnic == 0)
				{
					if (strong_ < 10f)
					{
						strong_ += Time.deltaTime * 10f;
					}
					// strong_ can pass 10 by one frame's step before the meter turns; holding two
					// keys steps it twice per frame.
					if (strong_ > 10f)
					{
						maitnic = 1;
					}
				}
				if (maitnic == 1)
				{
					if (strong_ > 0f)
					{
						strong_ -= Time.deltaTime * 10f;
					}
					if (strong_ <= 0f)
					{
						maitnic = 0;
					}
				}
			}
			if (Input.GetKeyUp(ScanCode.A) || Input.GetKeyUp(ScanCode.Left))
			{
				// Release mapping: A/Left forward, D/Right back, W/Up left, S/Down right. Holding
				// for 0.5 s from rest gives a speed of about 5.
				base.gameObject.GetComponent<Rigidbody>().linearVelocity = Vector3.forward * strong_;
				strong_ = 0f;
				maitnic = 0;
			}
			if (Input.GetKey(ScanCode.D) || Input.GetKey(ScanCode.Right))
			{
				if (maitnic == 0)
				{
					if (strong_ < 10f)
					{
						strong_ += Time.deltaTime * 10f;
					}
					if (strong_ > 10f)
					{
						maitnic = 1;
					}
				}
				if (maitnic == 1)
				{
					if (strong_ > 0f)
					{
						strong_ -= Time.deltaTime * 10f;
					}
					if (strong_ <= 0f)
					{
						maitnic = 0;
					}
				}
			}
			if (Input.GetKeyUp(ScanCode.D) || Input.GetKeyUp(ScanCode.Right))
			{
				base.gameObject.GetComponent<Rigidbody>().linearVelocity = Vector3.back * strong_;
				strong_ = 0f;
				maitnic = 0;
			}
			if (Input.GetKey(ScanCode.W) || Input.GetKey(ScanCode.Up))
			{
				if (maitnic == 0)
				{
					if (strong_ < 10f)
					{
						strong_ += Time.deltaTime * 10f;
					}
					if (strong_ > 10f)
					{
						maitnic = 1;
					}
				}
				if (maitnic == 1)
				{
					if (strong_ > 0f)
					{
						strong_ -= Time.deltaTime * 10f;
					}
					if (strong_ <= 0f)
					{
						maitnic = 0;
					}
				}
			}
			if (Input.GetKeyUp(ScanCode.W) || Input.GetKeyUp(ScanCode.Up))
			{
				base.gameObject.GetComponent<Rigidbody>().linearVelocity = Vector3.left * strong_;
				strong_ = 0f;
				maitnic = 0;
			}
			if (Input.GetKey(ScanCode.S) || Input.GetKey(ScanCode.Down))
			{
				if (maitnic == 0)
				{
					if (strong_ < 10f)
					{
						strong_ += Time.deltaTime * 10f;
					}
					if (strong_ > 10f)
					{
						maitnic = 1;
					}
				}
				if (maitnic == 1)
				{
					if (strong_ > 0f)
					{
						strong_ -= Time.deltaTime * 10f;
					}
					if (strong_ <= 0f)
					{
						maitnic = 0;
					}
				}
			}
			if (Input.GetKeyUp(ScanCode.S) || Input.GetKeyUp(ScanCode.Down))
			{
				base.gameObject.GetComponent<Rigidbody>().linearVelocity = Vector3.right * strong_;
				strong_ = 0f;
				maitnic = 0;
			}
		}
	}
}
