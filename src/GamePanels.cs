/*
 * Drives the keyboard menus shown over a paused or finished game. Player calls F_callPause on
 * Escape and F_callGameOver on the fifth penalty. Each call freezes time, sets Pause_mode or
 * GameOver_mode to 1 and shows that mode's panel, and Update then runs a two-screen menu for it.
 * Both menus share targeet_click, main_group and t_: screen 0 offers the first choice (resume or
 * restart) or quit, and choosing quit moves to screen 1, a yes/no confirmation. Confirming resume
 * calls back into Player to re-enable the white ball, restart reloads the scene and quit exits.
 */
using FalcoEngine;

public class GamePanels : MonoBehaviour
{

	/// <summary>
	/// Told to resume its own input when the pause menu closes.
	/// </summary>
	public Player pl_obj;
	public GameObject pnl_fon_pause;
	public GameObject but_resume_idle;
	public GameObject but_resume_ready;
	public GameObject but_inPause_quit_idle;
	public GameObject but_inPause_quit_ready;
	public GameObject but_yesPause_inStart_idle;
	public GameObject but_yesPause_inStart_ready;
	public GameObject but_noQuit_inPause_idle;
	public GameObject but_noQuit_inPause_ready;
	public GameObject pnl_fon_gameOver;
	public GameObject but_Restart_idle;
	public GameObject but_Restart_ready;
	public GameObject but_inRestart_quit_idle;
	public GameObject but_inRestart_quit_ready;
	public GameObject but_yesRestart_inStart_idle;
	public GameObject but_yesRestart_inStart_ready;
	public GameObject but_noQuit_inRestart_idle;
	public GameObject but_noQuit_inRestart_ready;
	/// <summary>
	/// Highlighted row of the current screen: 0 is the upper button and -1 the lower; the Up and
	/// Down handlers keep it within these two values.
	/// </summary>
	public int targeet_click = 0;
	/// <summary>
	/// Which screen of the active menu is shown: 0 for the main choice, 1 for the quit
	/// confirmation.
	/// </summary>
	public int main_group = 0;
	/// <summary>
	/// Delay counter for Enter/Space, reset to 0 after every confirmation. It is not reset when a
	/// menu opens, so the first delay counts from the last confirmation.
	/// </summary>
	public float t_ = 0f;
	/// <summary>
	/// Set to 1 by F_callPause and cleared by F_callResume or F_callGameOver; selects the pause
	/// branch of Update.
	/// </summary>
	public int Pause_mode = 0;
	/// <summary>
	/// Set to 1 by F_callGameOver and cleared only by reloading the scene.
	/// </summary>
	public int GameOver_mode = 0;
	public AudioSource as_;
	public AudioClip ac_click;
	/// <summary>
	/// Hides and locks the cursor, since all menus are driven by the keyboard, and starts with both
	/// panels hidden.
	/// </summary>
	private void Start()
	{
		Cursor.locked = true;
		Cursor.visible = false;
		pnl_fon_pause.enabled = false;
		pnl_fon_gameOver.enabled = false;
	}
	private void Update()
	{
		if (Pause_mode == 1)
		{
			// Grows by twice the frame's deltaTime; confirmation needs t_ above 1.5, which is
			// about 0.75 of accumulated deltaTime since the last reset.
			t_ += Time.deltaTime * 2f;
			if (main_group == 0)
			{
				// Up/W raises the highlight only from -1 to 0, and Down/S lowers it only from 0 to
				// -1, each with a click sound.
				if (targeet_click <= 0 || targeet_click > -2)
				{
					if ((Input.GetKeyDown(ScanCode.Up) || Input.GetKeyDown(ScanCode.W)) && targeet_click < 0)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click++;
					}
					if ((Input.GetKeyDown(ScanCode.Down) || Input.GetKeyDown(ScanCode.S)) && targeet_click > -1)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click--;
					}
				}
				// Each highlight state rewrites all eight button objects every frame. Every button
				// has an idle and a ready (highlighted) object, one of the pair is on for the
				// visible screen, and both are off for the hidden screen.
				if (targeet_click == 0)
				{
					but_resume_idle.enabled = false;
					but_resume_ready.enabled = true;
					but_inPause_quit_idle.enabled = true;
					but_inPause_quit_ready.enabled = false;
					but_yesPause_inStart_idle.enabled = false;
					but_yesPause_inStart_ready.enabled = false;
					but_noQuit_inPause_idle.enabled = false;
					but_noQuit_inPause_ready.enabled = false;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						// Resetting t_ and targeet_click makes the menu start on the top row, with
						// a fresh delay, the next time it is used.
						t_ = 0f;
						targeet_click = 0;
						F_callResume();
					}
				}
				if (targeet_click == -1)
				{
					but_resume_idle.enabled = true;
					but_resume_ready.enabled = false;
					but_inPause_quit_idle.enabled = false;
					but_inPause_quit_ready.enabled = true;
					but_yesPause_inStart_idle.enabled = false;
					but_yesPause_inStart_ready.enabled = false;
					but_noQuit_inPause_idle.enabled = false;
					but_noQuit_inPause_ready.enabled = false;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						// The confirmation screen is entered with t_ just reset, so the group 1
						// block below, which runs in this same frame, cannot take the same Enter
						// press.
						main_group = 1;
					}
				}
			}
			if (main_group == 1)
			{
				if (targeet_click <= 0 || targeet_click > -2)
				{
					if ((Input.GetKeyDown(ScanCode.Up) || Input.GetKeyDown(ScanCode.W)) && targeet_click < 0)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click++;
					}
					if ((Input.GetKeyDown(ScanCode.Down) || Input.GetKeyDown(ScanCode.S)) && targeet_click > -1)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click--;
					}
				}
				if (targeet_click == 0)
				{
					but_resume_idle.enabled = false;
					but_resume_ready.enabled = false;
					but_inPause_quit_idle.enabled = false;
					but_inPause_quit_ready.enabled = false;
					but_yesPause_inStart_idle.enabled = false;
					but_yesPause_inStart_ready.enabled = true;
					but_noQuit_inPause_idle.enabled = true;
					but_noQuit_inPause_ready.enabled = false;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						F_callQuit();
					}
				}
				if (targeet_click == -1)
				{
					but_resume_idle.enabled = false;
					but_resume_ready.enabled = false;
					but_inPause_quit_idle.enabled = false;
					but_inPause_quit_ready.enabled = false;
					but_yesPause_inStart_idle.enabled = true;
					but_yesPause_inStart_ready.enabled = false;
					but_noQuit_inPause_idle.enabled = false;
					but_noQuit_inPause_ready.enabled = true;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						// No returns to the main pause screen; that block already ran this frame,
						// so the screen redraws on the next one.
						main_group = 0;
					}
				}
			}
		}
		// Same two-screen menu as the pause branch, with Restart in place of Resume.
		if (GameOver_mode == 1)
		{
			t_ += Time.deltaTime * 2f;
			if (main_group == 0)
			{
				if (targeet_click <= 0 || targeet_click > -2)
				{
					if ((Input.GetKeyDown(ScanCode.Up) || Input.GetKeyDown(ScanCode.W)) && targeet_click < 0)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click++;
					}
					if ((Input.GetKeyDown(ScanCode.Down) || Input.GetKeyDown(ScanCode.S)) && targeet_click > -1)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click--;
					}
				}
				if (targeet_click == 0)
				{
					but_Restart_idle.enabled = false;
					but_Restart_ready.enabled = true;
					but_inRestart_quit_idle.enabled = true;
					but_inRestart_quit_ready.enabled = false;
					but_yesRestart_inStart_idle.enabled = false;
					but_yesRestart_inStart_ready.enabled = false;
					but_noQuit_inRestart_idle.enabled = false;
					but_noQuit_inRestart_ready.enabled = false;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						// GameOver_mode stays at 1 here; F_callRestart reloads the scene instead.
						F_callRestart();
					}
				}
				if (targeet_click == -1)
				{
					but_Restart_idle.enabled = true;
					but_Restart_ready.enabled = false;
					but_inRestart_quit_idle.enabled = false;
					but_inRestart_quit_ready.enabled = true;
					but_yesRestart_inStart_idle.enabled = false;
					but_yesRestart_inStart_ready.enabled = false;
					but_noQuit_inRestart_idle.enabled = false;
					but_noQuit_inRestart_ready.enabled = false;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						main_group = 1;
					}
				}
			}
			if (main_group == 1)
			{
				if (targeet_click <= 0 || targeet_click > -2)
				{
					if ((Input.GetKeyDown(ScanCode.Up) || Input.GetKeyDown(ScanCode.W)) && targeet_click < 0)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click++;
					}
					if ((Input.GetKeyDown(ScanCode.Down) || Input.GetKeyDown(ScanCode.S)) && targeet_click > -1)
					{
						as_.audioClip = ac_click;
						as_.Play();
						targeet_click--;
					}
				}
				if (targeet_click == 0)
				{
					but_Restart_idle.enabled = false;
					but_Restart_ready.enabled = false;
					but_inRestart_quit_idle.enabled = false;
					but_inRestart_quit_ready.enabled = false;
					but_yesRestart_inStart_idle.enabled = false;
					but_yesRestart_inStart_ready.enabled = true;
					but_noQuit_inRestart_idle.enabled = true;
					but_noQuit_inRestart_ready.enabled = false;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						F_callQuit();
					}
				}
				if (targeet_click == -1)
				{
					but_Restart_idle.enabled = false;
					but_Restart_ready.enabled = false;
					but_inRestart_quit_idle.enabled = false;
					but_inRestart_quit_ready.enabled = false;
					but_yesRestart_inStart_idle.enabled = true;
					but_yesRestart_inStart_ready.enabled = false;
					but_noQuit_inRestart_idle.enabled = false;
					but_noQuit_inRestart_ready.enabled = true;
					if (t_ > 1.5f && (Input.GetKeyDown(ScanCode.Enter) || Input.GetKeyDown(ScanCode.Space)))
					{
						as_.audioClip = ac_click;
						as_.Play();
						t_ = 0f;
						targeet_click = 0;
						main_group = 0;
					}
				}
			}
		}
	}
	public void F_callGameOver()
	{
		pnl_fon_gameOver.enabled = true;
		// Freezes the game; only the restart reload or Quit leaves this state, and restart sets
		// timeScale back.
		Time.timeScale = 0f;
		// Clearing Pause_mode leaves only the game-over branch of Update running. targeet_click
		// keeps its last value, which every confirmation resets to 0.
		Pause_mode = 0;
		GameOver_mode = 1;
		main_group = 0;
	}
	public void F_callPause()
	{
		pnl_fon_pause.enabled = true;
		// Freezes game time; F_callResume restores it to 1.
		Time.timeScale = 0f;
		Pause_mode = 1;
		main_group = 0;
	}
	public void F_callResume()
	{
		Time.timeScale = 1f;
		Pause_mode = 0;
		// Player.F_setResume re-enables the white ball's input and clears Player.pauseGame, which
		// lets Escape pause again.
		pl_obj.F_setResume();
		pnl_fon_pause.enabled = false;
		main_group = 0;
	}
	public void F_callQuit()
	{
		Application.Quit();
	}
	public void F_callRestart()
	{
		// timeScale is restored before reloading because F_callGameOver left it at 0; Player.Start
		// also sets it to 1.
		Time.timeScale = 1f;
		SceneManager.LoadScene(SceneManager.loadedScene);
	}
}
