/*
 * Runs the in-level player: the mouse turns this object, and left or right clicks cast a ray
 * forward that calls f_press_next or f_press_prev on hit objects carrying chaps_scr. Escape
 * toggles a pause menu whose buttons are bound the first time it opens. Progress is stored in
 * PlayerPrefs under "cur_level_contin", which RestartGame, UpdateLevel and f_Menu write before
 * loading a scene. Falling to hight_dead_player reloads the current level, and coming near an
 * enabled FinishCube loads the next one. Sound settings are ints where 0 means on and 1 means off.
 */
using FalcoEngine;

public class GameController : MonoBehaviour
{
    public GameObject LevelTextObj;
    private Text LevelText;

    public GameObject Cube;
    private Vector3 CubeDefaultPos;

    public GameObject FinishCube;

    public int Level = 1;

    /// <summary>
    /// Level whose scene is reloaded on death: 1 maps to Scenes/Level.scene and n from 2 to 10 maps
    /// to Level_(n-1), so 4 loads Level_3.scene.
    /// </summary>
    public int cur_level_contin;
    /// <summary>
    /// Level saved and loaded by UpdateLevel when the finish is reached; Start sets it to 2 only
    /// when no progress was read, otherwise it keeps its assigned value.
    /// </summary>
    public int next_level;

    /// <summary>
    /// Update compares the player's y against this every frame and calls RestartGame once y is at
    /// or below it.
    /// </summary>
    public float hight_dead_player = -5f;

    public Vector3 StartPosition;

    public float sensivity = 1.0f;
    public bool lookX = true;
    public bool lookY = true;
    public bool useRightMouseButton = false;
    public bool escapeForQuit = false;
    /// <summary>
    /// Accumulated pitch and yaw in degrees; each frame they are combined with originalRotation to
    /// rebuild the local rotation.
    /// </summary>
    private float rotationX = 0.0f;
    private float rotationY = 0.0f;
    private Quaternion originalRotation = Quaternion.identity;
    


    public PlaySound PS;

    public GameObject FinishGameText;
    public GameObject InfoPanel;

    /// <summary>
    /// 0 while playing and 1 while the pause menu is open; Escape cycles it, and mouse look and
    /// cube clicks run only at 0.
    /// </summary>
    public int pause_mode;
    public GameObject pnl_pause_info;
    public GameObject pnl_restart;
    public GameObject pnl_exit;
    public GameObject loading_screen;
    public GameObject sphera;

    private float t_rotationX = 0.0f;
    private float t_rotationY = 0.0f;
    private Quaternion t_originalRotation = Quaternion.identity;
    
    public FalcoEngine.Button but_resume;
    public FalcoEngine.Button but_restrt_call;
    public FalcoEngine.Button but_restart_yes;
    public FalcoEngine.Button but_restart_cancel;
    public FalcoEngine.Button but_exit_call;
    public FalcoEngine.Button but_exit_yes;
    public FalcoEngine.Button but_exit_cancel;
    public FalcoEngine.Button but_music_on;
    public FalcoEngine.Button but_music_off;
    public FalcoEngine.Button but_sfx_on;
    public FalcoEngine.Button but_sfx_off;
    /// <summary>
    /// Guards the one-time subscription of the pause buttons, so pausing again does not add a
    /// second handler to each button.
    /// </summary>
    private bool pause_buttons_bound = false;


    /// <summary>
    /// For both settings 0 means on and 1 means off, matching the keys in PlayerPrefs.
    /// </summary>
    public int status_sfx;
    public int status_music;
    public AudioSource as_misic1;
    public AudioSource as_misic2;
    public AudioSource as_sfx;

    /// <summary>
    /// Crosshair variants: aim_add follows a left click on a chaps_scr object, aim_drop follows a
    /// right click on one, and aim_stay is shown otherwise.
    /// </summary>
    public GameObject aim_stay;
    public GameObject aim_add;
    public GameObject aim_drop;



    /// <summary>
    /// Resets the panels and the time scale, loads saved progress and sound settings, and records
    /// the spawn rotation that mouse look builds on.
    /// </summary>
    void Start()
    {
        aim_stay.enabled = true;
        aim_add.enabled = false;
        aim_drop.enabled = false;

        loading_screen.enabled = false;

        pnl_pause_info.enabled = false;
        pnl_restart.enabled = false;
        pnl_exit.enabled = false;

        // The pause panels set the time scale to 0, so it is reset here and each level starts
        // running.
        Time.timeScale = 1;

         cur_level_contin = PlayerPrefs.GetInt("cur_level_contin");

        // A read of 0 means no game is in progress, so progress starts at level 1 and the finish
        // leads to level 2.
        if(cur_level_contin == 0) {
            cur_level_contin = 1;
            PlayerPrefs.SetInt("cur_level_contin", cur_level_contin);
            next_level = 2;
        }
        CubeDefaultPos = Cube.transform.position;

        StartPosition = transform.position;

        // Mouse look multiplies onto this rotation, so the accumulated angles are relative to the
        // spawn orientation.
        originalRotation = transform.localRotation;

        // With right-button look off, the cursor is captured at once; otherwise Update captures it
        // only while the right button is held.
        if (!useRightMouseButton)
        {

            Cursor.locked = true;
            Cursor.visible = false;
        }

        status_music = PlayerPrefs.GetInt("status_music");
        status_sfx = PlayerPrefs.GetInt("status_sfx");
        // Applies the saved settings before play; for example, status_music 1 stops both music
        // sources and shows the music-off button.
        f_view_soundALL();
    }


    /// <summary>
    /// The look and button-binding step runs before the Escape toggle, so the binding block sees
    /// pause_mode 1 only on the frame after Escape opens the menu.
    /// </summary>
    void Update()
    {
        bool cursorIsVisible = true;
        if (useRightMouseButton)
        {
            // While the right button is held, the cursor is locked and hidden and look is applied;
            // once the button is released, the cursor is freed and look stops.
            cursorIsVisible = Input.GetMouseButton(1);
            Cursor.locked = cursorIsVisible;
            Cursor.visible = !cursorIsVisible;
        }

        Vector3 v_player_pos = transform.position;
        if(v_player_pos.y <= hight_dead_player) {
            RestartGame();
        }
        
        if (cursorIsVisible)
        {

            if(pause_mode == 0) {
                Vector2 cur_dir = Input.cursorDirection;
                if (lookX)
                {
                    // Vertical cursor motion drives pitch and horizontal motion drives yaw, scaled
                    // by sensivity and 0.1; a cursor delta of 20 with sensivity 1 turns the view 2
                    // degrees.
                    rotationX += cur_dir.y * sensivity * 0.1f;
                }
                if (lookY)
                {
                    rotationY -= cur_dir.x * sensivity * 0.1f;
                }

                // Set the rotation when the camera has rotated too far
                rotationX = ClampAngle(rotationX, -80f, 80f);
                // Pitch stays within ±80 so the view cannot flip over; ClampAngle's modulo already
                // keeps yaw inside (-360, 360), so its clamp never limits turning.
                rotationY = ClampAngle(rotationY, -360f, 360f);

                Quaternion first = Quaternion.AngleAxis(rotationX, Vector3.right);
                Quaternion second = Quaternion.AngleAxis(rotationY, Vector3.up);

                // Yaw comes before pitch in the product, so pitch turns about the yawed right
                // axis, the usual free-look order.
                transform.localRotation = originalRotation * second * first;
            }

            // Runs once, on the first paused frame; the cancel buttons of both confirm panels
            // return to the main pause panel, and both buttons of each on/off pair toggle the same
            // setting.
            if(pause_mode == 1 && !pause_buttons_bound) {
                pause_buttons_bound = true;

                but_resume.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_resumeGame();
                };
                but_restrt_call.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_callRestartPNL();
                };
                but_restart_cancel.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_pauseGame_cancelClick();
                };
                but_restart_yes.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    RestartGame();
                };
                but_exit_call.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_callExitPNL();
                };
                but_exit_cancel.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_pauseGame_cancelClick();
                };
                but_exit_yes.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_Menu();
                };

                but_music_on.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_set_music();
                };
                but_music_off.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_set_music();
                };
                but_sfx_on.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_set_sfx();
                };
                but_sfx_off.onMouseUp += (UIElement sender, int btn, Vector2 cursorPos) => {
                    f_set_sfx();
                };
            }
        }

        // L toggles cursor capture by hand when right-button look is off; visibility always
        // follows as the opposite of the lock.
        if (!useRightMouseButton && Input.GetKeyDown(ScanCode.KEY_L))
        {
            Cursor.locked = !Cursor.locked;
            Cursor.visible = !Cursor.locked;
        }

        // Escape flips pause_mode between 0 and 1 and then opens or closes the pause menu to
        // match.
        if (Input.GetKeyDown(ScanCode.ESCAPE)) { // pause mode
            pause_mode++;

            if(pause_mode > 1) {
                pause_mode = 0;
            }
            if(pause_mode == 0) {

                f_resumeGame();
            }
            if(pause_mode == 1) {
                f_pauseGame();
            }
        }

        if(pause_mode == 0) {
            if(Input.GetMouseButtonDown(0)) { // добавить кубик
                Vector3 pos_new = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                // The ray starts at this object and is aimed at a point 1000 units along its
                // forward direction.
                RaycastHit hit = Physics.Raycast(pos_new, pos_new + gameObject.transform.forward * 1000);
                if (hit.hasHit) {
                    // Only an object whose rigidbody's GameObject carries chaps_scr is advanced;
                    // any other hit gets the plain click sound. The crosshair swap and the sounds
                    // happen only while effects are on (status_sfx 0).
                    if(hit.rigidbody.gameObject.GetComponent<chaps_scr>() != null) {
                        hit.rigidbody.gameObject.GetComponent<chaps_scr>().f_press_next();
                        if(status_sfx == 0) {
                            aim_stay.enabled = false;
                            aim_add.enabled = true;
                            aim_drop.enabled = false;
                            PS.PlayCubeClickSound();
                        }
                        
                    }
                    else {
                        if(status_sfx == 0) {
                            aim_stay.enabled = true;
                            aim_add.enabled = false;
                            aim_drop.enabled = false;
                            PS.PlayClickSound();
                        }
                    }

                }
            }
            // Releasing either button restores the resting crosshair, whatever was hit.
            if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
                aim_stay.enabled = true;
                aim_add.enabled = false;
                aim_drop.enabled = false;
            }

            if(Input.GetMouseButtonDown(1)) { // убрать кубик
                Vector3 pos_new = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                RaycastHit hit = Physics.Raycast(pos_new, gameObject.transform.position + gameObject.transform.forward * 1000);
                if (hit.hasHit) {
                    Debug.Log(hit.rigidbody.gameObject.name);
                    // Mirrors the left-click path: chaps_scr objects receive f_press_prev and the
                    // drop crosshair is shown.
                    if(hit.rigidbody.gameObject.GetComponent<chaps_scr>() != null) {
                        hit.rigidbody.gameObject.GetComponent<chaps_scr>().f_press_prev();
                        if(status_sfx == 0) {
                            aim_stay.enabled = false;
                            aim_add.enabled = false;
                            aim_drop.enabled = true;
                            
                            PS.PlayCubeClickSound();
                        }
                        
                    }
                    else {
                        if(status_sfx == 0) {
                            aim_stay.enabled = true;
                            aim_add.enabled = false;
                            aim_drop.enabled = false;
                            PS.PlayClickSound();
                        }
                    }
                }
            }
        }


        // The finish triggers within 3 units and only while FinishCube is enabled, so disabling it
        // prevents level completion.
        if (Vector3.Distance(transform.position,
                             FinishCube.transform.position) <= 3.0f && FinishCube.enabled)
        {
            UpdateLevel();
        }
    }


    /// <summary>
    /// Turning music on restarts both tracks at volume 0.6, while turning effects on only sets the
    /// volume; values other than 0 or 1 leave the sources and buttons untouched.
    /// </summary>
    public void f_view_soundALL() {

        if(status_music == 0) {
            as_misic1.Play();
            as_misic1.volume = 0.6f;
            as_misic2.Play();
            as_misic2.volume = 0.6f;
            but_music_on.enabled = true;
            but_music_off.enabled = false;
        }
        if(status_music == 1) {
            as_misic1.Stop();
            as_misic2.Stop();
            but_music_on.enabled = false;
            but_music_off.enabled = true;
        }

        if(status_sfx == 0) {
            as_sfx.volume = 0.6f;
            but_sfx_on.enabled = true;
            but_sfx_off.enabled = false;
        }
        if(status_sfx == 1) {
            as_sfx.Stop();
            but_sfx_on.enabled = false;
            but_sfx_off.enabled = true;
        }
    }

    /// <summary>
    /// Cycles 0 to 1 to 0, so any stored value above 1 also lands on 0; the new value is applied
    /// and written to PlayerPrefs at once.
    /// </summary>
    public void f_set_music() {
        status_music += 1;

        if(status_music > 1) {
            status_music = 0;
        }

        if(status_music == 0) {
            f_view_soundALL();
            PlayerPrefs.SetInt("status_music", status_music);
        }
        if(status_music == 1) {
            f_view_soundALL();
            PlayerPrefs.SetInt("status_music", status_music);
        }
    }
    /// <summary>
    /// Same cycle as f_set_music, applied to the effects setting.
    /// </summary>
    public void f_set_sfx() {
        status_sfx += 1;

        if(status_sfx > 1) {
            status_sfx = 0;
        }

        if(status_sfx == 0) {
            f_view_soundALL();
            PlayerPrefs.SetInt("status_sfx", status_sfx);
        }
        if(status_sfx == 1) {
            f_view_soundALL();
            PlayerPrefs.SetInt("status_sfx", status_sfx);
        }
    }



    /// <summary>
    /// Rereads the sound settings from PlayerPrefs so the pause buttons show the stored state, then
    /// freezes time and shows only the main pause panel.
    /// </summary>
    public void f_pauseGame() {
        status_music = PlayerPrefs.GetInt("status_music");
        status_sfx = PlayerPrefs.GetInt("status_sfx");
        f_view_soundALL();

        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.locked = false;
        pnl_pause_info.enabled = true;
        pnl_restart.enabled = false;
        pnl_exit.enabled = false;
    }
    /// <summary>
    /// Same panel state as f_pauseGame without rereading settings; the cancel buttons of both
    /// confirm panels use it.
    /// </summary>
    public void f_pauseGame_cancelClick() {
        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.locked = false;
        pnl_pause_info.enabled = true;
        pnl_restart.enabled = false;
        pnl_exit.enabled = false;
    }

    /// <summary>
    /// Sets pause_mode itself, so the Resume button and Escape leave the same state; it also writes
    /// the sound settings and captures the cursor again.
    /// </summary>
    public void f_resumeGame() {
        pause_mode = 0;
        Time.timeScale = 1;

        PlayerPrefs.SetInt("status_music", status_music);
        PlayerPrefs.SetInt("status_sfx", status_sfx);

        Cursor.visible = false;
        Cursor.locked = true;
        pnl_pause_info.enabled = false;
        pnl_restart.enabled = false;
        pnl_exit.enabled = false;
    }



    /// <summary>
    /// Swaps the main pause panel for the restart confirmation while time stays frozen.
    /// </summary>
    public void f_callRestartPNL() {
        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.locked = false;
        pnl_pause_info.enabled = false;
        pnl_restart.enabled = true;
        pnl_exit.enabled = false;
    }

    /// <summary>
    /// Swaps the main pause panel for the exit confirmation while time stays frozen.
    /// </summary>
    public void f_callExitPNL() {
        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.locked = false;
        pnl_pause_info.enabled = false;
        pnl_restart.enabled = false;
        pnl_exit.enabled = true;
    }

    /// <summary>
    /// Saves the current level before loading the menu, so the menu's continue button resumes here.
    /// </summary>
    public void f_Menu() {
        PlayerPrefs.SetInt("cur_level_contin", cur_level_contin);
        FalcoEngine.SceneManager.LoadScene("Scenes/Menu.scene");
    }
    /// <summary>
    /// Reloads the scene for cur_level_contin; a value outside 1 to 10 matches no branch, so only
    /// the loading screen, the sound and the progress write take effect.
    /// </summary>
    public void RestartGame() {
        loading_screen.enabled = true;

        if(status_sfx == 0) {
            PS.PlayDieSound();
        }
        // Restart can be confirmed from the frozen pause menu, so time is resumed before the load.
        Time.timeScale = 1;

        PlayerPrefs.SetInt("cur_level_contin", cur_level_contin);
        
        if(cur_level_contin == 1) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level.scene");
        }
        if(cur_level_contin == 2) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_1.scene");
        }
        if(cur_level_contin == 3) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_2.scene");
        }
        if(cur_level_contin == 4) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_3.scene");
        }
        if(cur_level_contin == 5) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_4.scene");
        }
        if(cur_level_contin == 6) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_5.scene");
        }
        if(cur_level_contin == 7) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_6.scene");
        }
        if(cur_level_contin == 8) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_7.scene");
        }
        if(cur_level_contin == 9) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_8.scene");
        }
        if(cur_level_contin == 10) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_9.scene");
        }

  
    }

    /// <summary>
    /// Saves next_level as progress, then loads its scene with the same mapping as RestartGame:
    /// next_level 3 loads Level_2.scene, and a death there reloads that scene.
    /// </summary>
    public void UpdateLevel()
    {
        loading_screen.enabled = true;
        if(status_sfx == 0) {
            PS.PlayWinSound();
        }

        PlayerPrefs.SetInt("cur_level_contin", next_level);
        
        if(next_level == 2) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_1.scene");
        }
        if(next_level == 3) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_2.scene");
        }
        if(next_level == 4) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_3.scene");
        }
        if(next_level == 5) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_4.scene");
        }
        if(next_level == 6) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_5.scene");
        }
        if(next_level == 7) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_6.scene");
        }
        if(next_level == 8) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_7.scene");
        }
        if(next_level == 9) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_8.scene");
        }
        if(next_level == 10) {
            FalcoEngine.SceneManager.LoadScene("Scenes/Level_9.scene");
        }
        // At 11 no scene loads; progress is stored as 0, which Start and the menu treat as no game
        // in progress.
        if(next_level == 11) {
            next_level = 0;
            PlayerPrefs.SetInt("cur_level_contin", next_level);
            Debug.Log("win");
        }
        
    }

    /// <summary>
    /// The C# remainder keeps the sign, so 370 becomes 10 and -370 becomes -10 before Mathf.Clamp
    /// limits the result to min..max; with -80..80, a pitch of 100 returns 80.
    /// </summary>
    public float ClampAngle(float angle, float min, float max)
    {

        angle = angle % 360;
        if ((angle >= -360F) && (angle <= 360F))
        {
            if (angle < -360F)
            {
                angle += 360F;
            }
            if (angle > 360F)
            {
                angle -= 360F;
            }
        }
        return Mathf.Clamp(angle, min, max);
    }
}
