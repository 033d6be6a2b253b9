/*
 * Holds the score and penalty state of a ball game and is the object the ball scripts call into.
 * bolls reports each pocketed or dropped ball through F_addScore or F_deductScore, then asks for a
 * replacement through an F_create method. Five penalties end the game through GamePanels. Escape
 * pauses through GamePanels. Pause and game over both disable the WhiteBoll component of the
 * object named BoLL_white, which F_setResume re-enables. The best score is kept in PlayerPrefs
 * under record_score.
 */
using FalcoEngine;

public class Player : MonoBehaviour
{

	public GamePanels GP_;
	/// <summary>
	/// 0 turns off the tilt controls in FixedUpdate; Start sets it to 0.
	/// </summary>
	public int its_player;
	public float speed_holder;
	public float d_axis;
	public int record_score;
	/// <summary>
	/// Count of penalties; obj_0 to obj_5 show the counts 0 to 5.
	/// </summary>
	public int cur_redBoll;
	public GameObject obj_0;
	public GameObject obj_1;
	public GameObject obj_2;
	public GameObject obj_3;
	public GameObject obj_4;
	public GameObject obj_5;
	public Text txt_score;
	/// <summary>
	/// Hole positions that bolls reads in its Start.
	/// </summary>
	public GameObject hole_R_U;
	public GameObject hole_R_D;
	public GameObject hole_U_U;
	public GameObject hole_D_D;
	public GameObject hole_L_U;
	public GameObject hole_L_D;
	public Prefab prefab_red;
	public Prefab prefab_blcak;
	public Prefab prefab_white;
	public Prefab prefab_yellw;
	public Prefab prefab_pink;
	public Prefab prefab_blue;
	public int rnd_color;
	public Transform point_red;
	public Transform point_blcak;
	public Transform point_white;
	public Transform point_color;
	public int gameOver = 0;
	public int pauseGame = 0;
	public float x_axis = 0f;
	public float z_axis = 0f;
	public int cur_score = 0;
	/// <summary>
	/// Stacker: a piece still falling below fall_hight is lost; cur_hight is the y of the piece that froze
	/// last, the top of the stack.
	/// </summary>
	public float fall_hight;
	public float cur_hight;
	public AudioSource as_;
	public AudioClip ac_holeRed;
	public AudioClip ac_holeColor;
	private void Start()
	{
		// Restores normal time in case the scene was loaded while frozen.
		Time.timeScale = 1f;
		cur_redBoll = 0;
		F_hideRedInStrart();
		its_player = 0;
		// The record is loaded from the PlayerPrefs key record_score and shown with the current
		// score of 0.
		record_score = PlayerPrefs.GetInt("record_score");
		txt_score.text = "Record score: " + record_score + " Score: " + cur_score;
		F_setReady();
	}
	private void FixedUpdate()
	{
		if (its_player == 1)
		{
			if (pauseGame == 0)
			{
				if (Input.GetKey(ScanCode.A) || Input.GetKey(ScanCode.Left))
				{
					// Each held direction key tilts the body by speed_holder degrees per second,
					// stopping at d_axis; z_axis is also clamped to ±d_axis below.
					if (x_axis < d_axis)
					{
						x_axis += Time.deltaTime * speed_holder;
					}
				}
				if (Input.GetKey(ScanCode.D) || Input.GetKey(ScanCode.Right))
				{
					if (x_axis > -d_axis)
					{
						x_axis -= Time.deltaTime * speed_holder;
					}
				}
				if (Input.GetKey(ScanCode.W) || Input.GetKey(ScanCode.Up))
				{
					if (z_axis < d_axis)
					{
						z_axis += Time.deltaTime * speed_holder;
					}
				}
				if (Input.GetKey(ScanCode.S) || Input.GetKey(ScanCode.Down))
				{
					if (z_axis > -d_axis)
					{
						z_axis -= Time.deltaTime * speed_holder;
					}
				}
				if (z_axis > d_axis)
				{
					z_axis = d_axis;
				}
				if (z_axis < -d_axis)
				{
					z_axis = -d_axis;
				}
				base.gameObject.GetComponent<Rigidbody>().rotation = Quaternion.Euler(x_axis, 0f, z_axis);
			}
		}
		// pauseGame stays 1 from here until F_setResume, so holding Escape calls F_setPause only
		// once.
		if (pauseGame == 0 && Input.GetKey(ScanCode.Escape))
		{
			F_setPause();
		}
	}
	public void F_ViewHigfht()
	{
		// The record only rises, and it is written to PlayerPrefs as soon as it is beaten, not at
		// game end.
		if (record_score < cur_score)
		{
			record_score = cur_score;
			PlayerPrefs.SetInt("record_score", record_score);
		}
		txt_score.text = "Record score: " + record_score + " Score: " + cur_score;
	}
	public void F_setReady()
	{
	}
	public void F_setGameOver()
	{
		gameOver = 1;
        // Disabling WhiteBoll stops its Update, so the ball cannot be charged or shot while the
        // menu is up.
        GameObject white = GameObject.Find("BoLL_white");
        white.GetComponent<WhiteBoll>().enabled = false;
		GP_.F_callGameOver();
	}
	public void F_setPause()
	{
		pauseGame = 1;
        GameObject white = GameObject.Find("BoLL_white");
        white.GetComponent<WhiteBoll>().enabled = false;
        GP_.F_callPause();
	}
	public void F_setResume()
	{
        GameObject white = GameObject.Find("BoLL_white");
        white.GetComponent<WhiteBoll>().enabled = true;
        pauseGame = 0;
	}
	public void F_deductScore()
	{
		as_.audioClip = ac_holeRed;
		as_.Play();
		cur_redBoll++;
		// Shows only the object for the new count; for example, the third penalty enables obj_3.
		// The fifth penalty also ends the game, and later counts match no branch, so obj_5 stays
		// on.
		if (cur_redBoll == 1)
		{
			obj_0.enabled = false;
			obj_1.enabled = true;
			obj_2.enabled = false;
			obj_3.enabled = false;
			obj_4.enabled = false;
			obj_5.enabled = false;
		}
		if (cur_redBoll == 2)
		{
			obj_0.enabled = false;
			obj_1.enabled = false;
			obj_2.enabled = true;
			obj_3.enabled = false;
			obj_4.enabled = false;
			obj_5.enabled = false;
		}
		if (cur_redBoll == 3)
		{
			obj_0.enabled = false;
			obj_1.enabled = false;
			obj_2.enabled = false;
			obj_3.enabled = true;
			obj_4.enabled = false;
			obj_5.enabled = false;
		}
		if (cur_redBoll == 4)
		{
			obj_0.enabled = false;
			obj_1.enabled = false;
			obj_2.enabled = false;
			obj_3.enabled = false;
			obj_4.enabled = true;
			obj_5.enabled = false;
		}
		if (cur_redBoll == 5)
		{
			obj_0.enabled = false;
			obj_1.enabled = false;
			obj_2.enabled = false;
			obj_3.enabled = false;
			obj_4.enabled = false;
			obj_5.enabled = true;
			F_setGameOver();
		}
	}
	public void F_addScore(int add)
	{
		as_.audioClip = ac_holeColor;
		as_.Play();
		// add is 0 for kind-2 balls in bolls, which still plays the sound and refreshes the text.
		cur_score += add;
		F_ViewHigfht();
	}
	public void F_createRed()
	{
		prefab_red.Instantiate(point_red.position, Quaternion.identity);
	}
	public void F_createCOLOR()
	{
		// Results 0, 1 and 2 spawn the yellow, pink or blue prefab at point_color.
		rnd_color = Random.Range(0, 3);
		if (rnd_color == 0)
		{
			prefab_yellw.Instantiate(point_color.position, Quaternion.identity);
		}
		if (rnd_color == 1)
		{
			prefab_pink.Instantiate(point_color.position, Quaternion.identity);
		}
		if (rnd_color == 2)
		{
			prefab_blue.Instantiate(point_color.position, Quaternion.identity);
		}
	}
	public void F_createWhite()
	{
		prefab_white.Instantiate(point_white.position, Quaternion.identity);
	}
	public void F_createBlack()
	{
		prefab_blcak.Instantiate(point_blcak.position, Quaternion.identity);
	}
	public void F_hideRedInStrart()
	{
		obj_0.enabled = true;
		obj_1.enabled = false;
		obj_2.enabled = false;
		obj_3.enabled = false;
		obj_4.enabled = false;
		obj_5.enabled = false;
	}
}
