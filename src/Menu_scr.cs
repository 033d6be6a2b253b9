/*
 * Drives the main menu: the camera follows the mouse with the same look math as GameController.
 * The menu reads PlayerPrefs to lock or unlock the continue button and to apply the music and
 * effects settings. f_change dispatches on click_id to start a new game, continue at the saved
 * level, or save the settings and quit. Continuing uses GameController's level-number-to-scene
 * mapping, and both classes share the sound keys and their 0-on, 1-off meaning.
 */
using FalcoEngine;


public class Menu_scr : MonoBehaviour
{


    /// <summary>
    /// Selects the action in f_change: 1 continues, 2 saves the sound settings, 3 saves and quits,
    /// and 4 starts a new game; any other value does nothing.
    /// </summary>
    public int click_id;

    public float sensivity = 1.0f;
    public bool lookX = true;
    public bool lookY = true;
    private float rotationX = 0.0f;
    private float rotationY = 0.0f;
    private Quaternion originalRotation = Quaternion.identity;

    public GameObject go_pnl_menu;
    public GameObject go_pnl_quit;
    public GameObject go_pnl_new;
    public GameObject go_pnl_cont;
    public GameObject go_pnl_set;
    public GameObject go_pnl_sound;


    public AudioSource as_music_1;
    public AudioSource as_music_2;
    public AudioSource as_sfx;
    public AudioClip ac_ckicl;

    /// <summary>
    /// 0 means on and 1 means off, matching the keys GameController uses.
    /// </summary>
    public int status_sfx;
    public int status_music;
    public GameObject go_music_on;
    public GameObject go_music_off;
    public GameObject go_sfx_on;
    public GameObject go_sfx_off;

    public int cur_lvl_sound;
    public GameObject pnl_loading;

    public int new_game;

    public int cur_level_contin;

    public string name_level_1;
    public string name_level_2;
    public string name_level_3;
    public string name_level_4;
    public string name_level_5;
    public string name_level_6;
    public string name_level_7;
    public string name_level_8;
    public string name_level_9;
    public string name_level_10;
    public GameObject go_but_lock_next;
    public GameObject go_but_next;
    public GameObject pre_but_lock_next;
    public GameObject pre_but_next;
    public GameObject bubt_next_scr;
    /// <summary>
    /// Sets the continue button's state before applying sound, then captures the cursor and shows
    /// only the main menu panel.
    /// </summary>
    private void Start()
    {
        pnl_loading.enabled = false;
        
        f_next_view();

        f_Get_sound();


        Cursor.locked = true;
        Cursor.visible = false;

        go_pnl_quit.enabled = false;
        go_pnl_new.enabled = false;
        go_pnl_cont.enabled = false;
        go_pnl_set.enabled = false;
        go_pnl_sound.enabled = false;
        go_pnl_menu.enabled = true;
    }
    void Update()
    {
        bool cursorIsVisible = true;
        if (cursorIsVisible)
        {

            // Same look math as GameController: the cursor delta is scaled by sensivity and 0.1,
            // pitch is clamped to ±80 and yaw is wrapped through ClampAngle.
            Vector2 cur_dir = Input.cursorDirection;
            if (lookX)
            {
                rotationX += cur_dir.y * sensivity * 0.1f;
            }
            if (lookY)
            {
                rotationY -= cur_dir.x * sensivity * 0.1f;
            }

            // Set the rotation when the camera has rotated too far
            rotationX = ClampAngle(rotationX, -80f, 80f);
            rotationY = ClampAngle(rotationY, -360f, 360f);

            Quaternion first = Quaternion.AngleAxis(rotationX, Vector3.right);
            Quaternion second = Quaternion.AngleAxis(rotationY, Vector3.up);

            transform.localRotation = originalRotation * second * first;
        }

        // Escape frees and shows the cursor captured in Start.
        if (Input.GetKeyDown(ScanCode.ESCAPE))
        {
            Cursor.locked = false;
            Cursor.visible = true;
        }



    }

    /// <summary>
    /// Same as GameController.ClampAngle: 370 wraps to 10, then the result is clamped to min..max.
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

    /// <summary>
    /// A stored 0 means no game is in progress: the locked button art is shown and
    /// But_scr.lock_click is set to 1. Any positive level shows the active art and sets lock_click
    /// to 0.
    /// </summary>
    public void f_next_view() {
        
        cur_level_contin = PlayerPrefs.GetInt("cur_level_contin");
        
        if(cur_level_contin == 0) {
            go_but_lock_next.enabled = true;
            go_but_next.enabled = false;
            pre_but_lock_next.enabled = true;
            pre_but_next.enabled = false;
            bubt_next_scr.GetComponent<But_scr>().lock_click = 1;
        }
        if(cur_level_contin > 0) {
            go_but_lock_next.enabled = false;
            go_but_next.enabled = true;
            pre_but_lock_next.enabled = false;
            pre_but_next.enabled = true;
            bubt_next_scr.GetComponent<But_scr>().lock_click = 0;
        }
    }

    /// <summary>
    /// Rereads progress from PlayerPrefs; level 1 loads Scenes/Level.scene and n from 2 to 10 loads
    /// Level_(n-1), so 2 loads Level_1.scene; other values load nothing.
    /// </summary>
    public void f_nextGame() {

        cur_level_contin = PlayerPrefs.GetInt("cur_level_contin");
        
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
    /// Writes level 1 and saves before loading, so a death in the first level reloads
    /// Scenes/Level.scene; audio is stopped and the loading panel shown before the load call.
    /// </summary>
    public void f_newGame() {
        new_game = 1;
        PlayerPrefs.SetInt("new_game", 1);
        cur_level_contin = 1;
        PlayerPrefs.SetInt("cur_level_contin", 1);

        PlayerPrefs.Save();

        as_music_1.Stop();
        as_music_2.Stop();
        as_sfx.Stop();
        pnl_loading.enabled = true;
        FalcoEngine.SceneManager.LoadScene("Scenes/Level.scene");
    }

    /// <summary>
    /// Plays the click clip on the effects source only while effects are on.
    /// </summary>
    public void f_click_sfx() {

        if(status_sfx == 0) {
            as_sfx.audioClip = ac_ckicl;
            as_sfx.Play();
        }
    }
    public void f_change() {
        if(click_id == 4) {
            f_newGame();
        }
        if(click_id == 1) {
            f_nextGame();
        }
        // Reading the values and writing them back unchanged, then saving, flushes the current
        // settings to storage.
        if(click_id == 2) {
            status_music = PlayerPrefs.GetInt("status_music");
            status_sfx = PlayerPrefs.GetInt("status_sfx");

            PlayerPrefs.SetInt("status_music", status_music);
            PlayerPrefs.SetInt("status_sfx", status_sfx);

            PlayerPrefs.Save();
        }
        // Same flush as case 2, followed by quitting the application.
        if(click_id == 3) {
            status_music = PlayerPrefs.GetInt("status_music");
            status_sfx = PlayerPrefs.GetInt("status_sfx");

            PlayerPrefs.SetInt("status_music", status_music);
            PlayerPrefs.SetInt("status_sfx", status_sfx);

            PlayerPrefs.Save();
            FalcoEngine.Application.Quit();
        }
    }

    /// <summary>
    /// Unlike GameController.f_view_soundALL, turning effects on here also calls Play on the
    /// effects source; values other than 0 or 1 change nothing.
    /// </summary>
    public void f_Get_sound() {

        status_music = PlayerPrefs.GetInt("status_music");
        status_sfx = PlayerPrefs.GetInt("status_sfx");


        if(status_music == 0) {
            as_music_1.Play();
            as_music_1.volume = 0.6f;
            as_music_2.Play();
            as_music_2.volume = 0.6f;
            go_music_on.enabled = true;
            go_music_off.enabled = false;
        }
        if(status_music == 1) {
            as_music_1.Stop();
            as_music_2.Stop();
            go_music_on.enabled = false;
            go_music_off.enabled = true;
        }

        if(status_sfx == 0) {
            as_sfx.Play();
            as_sfx.volume = 0.6f;
            go_sfx_on.enabled = true;
            go_sfx_off.enabled = false;
        }
        if(status_sfx == 1) {
            as_sfx.Stop();
            go_sfx_on.enabled = false;
            go_sfx_off.enabled = true;
        }
    }



    /// <summary>
    /// Cycles 0 to 1 to 0, applies the change directly and saves it to storage at once with
    /// PlayerPrefs.Save.
    /// </summary>
    public void f_set_musik() {
        status_music++;
        if(status_music > 1) {
            status_music = 0;
        }

        if(status_music == 0) {
            as_music_1.Play();
            as_music_1.volume = 0.6f;
            as_music_2.Play();
            as_music_2.volume = 0.6f;
            go_music_on.enabled = true;
            go_music_off.enabled = false;
            PlayerPrefs.SetInt("status_music", 0);
            PlayerPrefs.Save();
        }
        if(status_music == 1) {
            as_music_1.Stop();
            as_music_2.Stop();
            go_music_on.enabled = false;
            go_music_off.enabled = true;
            PlayerPrefs.SetInt("status_music", 1);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Same cycle as f_set_musik for the effects setting; turning effects on also calls Play on the
    /// effects source.
    /// </summary>
    public void f_set_sfx() {
        status_sfx++;
        if(status_sfx > 1) {
            status_sfx = 0;
        }

        if(status_sfx == 0) {
            as_sfx.Play();
            as_sfx.volume = 0.6f;
            go_sfx_on.enabled = true;
            go_sfx_off.enabled = false;
            PlayerPrefs.SetInt("status_sfx", 0);
            PlayerPrefs.Save();
        }
        if(status_sfx == 1) {
            as_sfx.Stop();
            go_sfx_on.enabled = false;
            go_sfx_off.enabled = true;
            PlayerPrefs.SetInt("status_sfx", 1);
            PlayerPrefs.Save();
        }
    }
}
