/*
 * Builds each scene in code: helpers create named objects at world positions and attach boxes,
 * audio sources and UI placeholders, and the public scene methods wire these into the fields of
 * the game scripts. In the menu, Place puts the 3D buttons on a sphere of radius 5 around the
 * camera, which is the same distance as the cursor. The two table games share the Player and
 * GamePanels wiring in Board. In Level, every block shares one cube template and one PlaySound
 * script.
 */
using FalcoEngine;

/// <summary>
/// The scenes of the FalcoEngine games, built in code where the engine would open scene files: the objects,
/// the scripts on them and the values set on those scripts. EntryPoint registers them by scene path.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Main menu. The 3D cursor sits 5 units ahead of the camera, so looking around moves it over the
    /// buttons: Continue up, New game, Save settings and Quit down, music right, sound effects left.
    /// </summary>
    public static void Menu()
    {
        // The camera sits at the origin, and Place gives the buttons world positions around the
        // origin, so moving the camera would shift the cursor but not the buttons.
        GameObject camera = Obj("menu camera", 0, 0, 0);
        Menu_scr menu = camera.AddComponent<Menu_scr>();
        GameObject cursor = Obj("cursor", 0, 0, 0, camera);
        // Set after Obj, this is relative to the camera, so the cursor stays 5 units ahead as the
        // camera turns.
        cursor.transform.localPosition = Vector3.forward * 5f;

        // The main menu panel is the parent of the toggles, the continue variants and every button
        // label.
        GameObject items = menu.go_pnl_menu = Ui("main menu");
        menu.go_pnl_quit = Ui("quit panel");
        menu.go_pnl_new = Ui("new game panel");
        menu.go_pnl_cont = Ui("continue panel");
        menu.go_pnl_set = Ui("settings panel");
        menu.go_pnl_sound = Ui("sound panel");
        menu.pnl_loading = Ui("loading...");
        menu.as_music_1 = Sound("music 1", "menu music 1");
        menu.as_music_2 = Sound("music 2", "menu music 2");
        // The effects source starts with no clip; the click clip is held separately in ac_ckicl.
        menu.as_sfx = Sound("sound effects", null);
        menu.ac_ckicl = new AudioClip("click");
        menu.go_music_on = Ui("music: on", items);
        menu.go_music_off = Ui("music: off", items);
        menu.go_sfx_on = Ui("sound effects: on", items);
        menu.go_sfx_off = Ui("sound effects: off", items);
        menu.go_but_next = Ui("continue: open", items);
        menu.go_but_lock_next = Ui("continue: locked", items);
        menu.pre_but_next = Ui("continue preview", items);
        menu.pre_but_lock_next = Ui("continue preview: locked", items);

        // Click ids do not follow screen order: Continue is 1, New game 4, Save settings 2, Quit
        // 3. Adjacent buttons are 20° apart at radius 5, a chord of 2·5·sin10° ≈ 1.74. That is
        // more than twice the 0.8 reach, so at most one button lights at a time.
        menu.bubt_next_scr = MenuButton(menu, cursor, "Continue", 1, 20f, 0f);
        MenuButton(menu, cursor, "New game", 4, -20f, 0f);
        MenuButton(menu, cursor, "Save settings", 2, -40f, 0f);
        MenuButton(menu, cursor, "Quit", 3, -60f, 0f);
        // its_musik_but is 0 for the effects toggle and 1 for the music toggle; both sit at pitch
        // 0, 30° to either side.
        SoundButton(menu, cursor, "Sound effects", 0, 30f);
        SoundButton(menu, cursor, "Music", 1, -30f);
    }

    /// <summary>
    /// A level: the player stands on a block over a pit. Adding cubes to it lifts the player to the finish
    /// (two cubes); removing the block drops the player below the limit; removing the high block ahead lets
    /// the red squad on it fall past the player. A plain stone lies ahead.
    /// </summary>
    public static void Level(int next_level)
    {
        // The 2-tall box centred at y 1 spans 0 to 2, resting on the block whose top is at 0.
        GameObject player = Obj("player", 0, 1f, 0);
        Body(player, 0.8f, 2f, 0.8f, false);
        GameController gc = player.AddComponent<GameController>();
        gc.next_level = next_level;

        // One object holds the effects source and the PlaySound script; gc.PS and every block's PS
        // point to this same script.
        GameObject bank = Obj("sounds", 0, 0, 0);
        gc.as_sfx = bank.AddComponent<AudioSource>();
        PlaySound ps = gc.PS = bank.AddComponent<PlaySound>();
        ps.WinSound = new AudioClip("win");
        ps.ClickSound = new AudioClip("click");
        ps.CubeClickSound = new AudioClip("cube click");
        ps.CubeWasPlacedSound = new AudioClip("cube placed");
        ps.JumpSound = new AudioClip("jump");
        ps.DieSound = new AudioClip("die");
        gc.as_misic1 = Sound("music 1", "level music 1");
        gc.as_misic2 = Sound("music 2", "level music 2");

        // The template's own chaps_scr gets a prefab of the template itself, so each cube built
        // from it carries a script pointing back to the same prefab.
        GameObject template = Obj("cube", 0, 0, 0);
        Body(template, 1f, 1f, 1f, true);
        chaps_scr placed = template.AddComponent<chaps_scr>();
        placed.cube_ = new Prefab(template);
        placed.PS = ps;
        // Block copies cube_ and PS from the template; the base block is the one kept as gc.Cube.
        gc.Cube = Block("block", 0, -0.5f, 0, placed);
        Block("high block", 0, 4f, -2.5f, placed);
        // The high block spans y 3.5 to 4.5, so the squad's box centred at 5 rests on it; player_
        // hands the squad the player object.
        GameObject red = Obj("red squad", 0, 5f, -2.5f);
        Body(red, 1f, 1f, 1f, false);
        redSquad_scr squad = red.AddComponent<redSquad_scr>();
        squad.player_ = player;
        Body(Obj("stone", 0, 1f, -6f), 1f, 1f, 1f, true);
        gc.FinishCube = Obj("finish", 0, 4.5f, 2f);
        Body(gc.FinishCube, 1f, 1f, 1f, true);

        // Ui leaves every crosshair variant shown at the start.
        gc.aim_stay = Ui("crosshair");
        gc.aim_add = Ui("crosshair: add");
        gc.aim_drop = Ui("crosshair: remove");
        gc.loading_screen = Ui("loading...");
        // The pause panel's entries are Button components; the restart and exit panels each get
        // their own confirm and cancel buttons.
        GameObject pause = gc.pnl_pause_info = Ui("pause menu");
        gc.but_resume = But("Resume", pause);
        gc.but_restrt_call = But("Restart", pause);
        gc.but_exit_call = But("Exit to menu", pause);
        gc.but_music_on = But("Music: on", pause);
        gc.but_music_off = But("Music: off", pause);
        gc.but_sfx_on = But("Sound: on", pause);
        gc.but_sfx_off = But("Sound: off", pause);
        GameObject restart = gc.pnl_restart = Ui("restart the level?");
        gc.but_restart_yes = But("Yes, restart", restart);
        gc.but_restart_cancel = But("No, back", restart);
        GameObject exit = gc.pnl_exit = Ui("exit to the menu?");
        gc.but_exit_yes = But("Yes, exit", exit);
        gc.but_exit_cancel = But("No, stay", exit);
    }

    /// <summary>
    /// Table ball game, 8 x 4 with the cue ball in the middle: the coloured ball lies towards A, the red
    /// towards D, the black towards S; holes at the middle of each side and at two corners.
    /// </summary>
    public static void Table()
    {
        // An 8x1x4 box centred at y -0.5 has its top at 0 and its edges at x ±4 and z ±2, the
        // coordinates the holes use.
        GameObject board = Obj("Player", 0, -0.5f, 0);
        Body(board, 8f, 1f, 4f, true);
        Player pl = Board(board);
        pl.speed_holder = 10f;
        pl.d_axis = 10f;
        // U_U and D_D sit mid the long sides at z ∓2, and L_U and R_U mid the short sides at x ∓4.
        // L_D and R_D are the two corners on the z 2 side. Holes and spots all sit at y 0.25, half
        // of a ball's 0.5 size above the top.
        pl.hole_U_U = Obj("hole", 0, 0.25f, -2f);
        pl.hole_D_D = Obj("hole", 0, 0.25f, 2f);
        pl.hole_L_U = Obj("hole", -4f, 0.25f, 0);
        pl.hole_R_U = Obj("hole", 4f, 0.25f, 0);
        pl.hole_L_D = Obj("hole", -4f, 0.25f, 2f);
        pl.hole_R_D = Obj("hole", 4f, 0.25f, 2f);
        pl.point_white = Spot(0, 0);
        pl.point_red = Spot(0, 1f);
        pl.point_blcak = Spot(2f, 0);
        pl.point_color = Spot(0, -1f);
        // Only four balls are instantiated, each at its spot. Pink and blue stay prefabs only.
        // Colours are 0 red, 1 for yellow, pink and blue, 2 white and 3 black.
        pl.prefab_white = Ball("BoLL_white", 2);
        pl.prefab_white.Instantiate(pl.point_white.position, Quaternion.identity);
        pl.prefab_red = Ball("red ball", 0);
        pl.prefab_red.Instantiate(pl.point_red.position, Quaternion.identity);
        pl.prefab_blcak = Ball("black ball", 3);
        pl.prefab_blcak.Instantiate(pl.point_blcak.position, Quaternion.identity);
        pl.prefab_yellw = Ball("yellow ball", 1);
        pl.prefab_yellw.Instantiate(pl.point_color.position, Quaternion.identity);
        pl.prefab_pink = Ball("pink ball", 1);
        pl.prefab_blue = Ball("blue ball", 1);
    }

    /// <summary>
    /// Falling-piece stacker: one piece drops onto the ground, one drops beside it below fall_hight. Player
    /// ends the game through the cue ball and the panels, so both are here too (the ball cannot move).
    /// </summary>
    public static void Stacker()
    {
        // Here the Player object gets no box.
        Player pl = Board(Obj("Player", 0, 0, 0));
        pl.fall_hight = -2f;
        GameObject white = Obj("BoLL_white", 0, 0.25f, 3f);
        Body(white, 0.5f, 0.5f, 0.5f, true);
        white.AddComponent<WhiteBoll>();
        // The ground's top is at 0 and it spans x -2 to 2.
        Body(Obj("ground", 0, -0.5f, 0), 4f, 1f, 4f, true);
        // Piece 1's bottom starts 0.5 above the ground. Piece 2 at x 5 is 3 units past the
        // ground's edge, so nothing lies under it down to -2.
        Piece("piece 1", 0, 1f);
        Piece("piece 2", 5f, 6f);
    }

    /// <summary>Samples: a text input mirrored into a label, a looping video with sound, a hub.</summary>
    public static void Samples()
    {
        TextInputTest sample = Obj("text sample", 0, 0, 0).AddComponent<TextInputTest>();
        sample.textInput = Ui("text input").AddComponent<TextInput>();
        sample.text = Ui("label").AddComponent<Text>();
        GameObject video = Obj("video", 0, 0, 0);
        // The sample's sound comes from a separate AudioSource on the same object, not from the
        // player.
        VideoPlayer player = video.AddComponent<VideoPlayer>();
        player.loop = true;
        player.length = 2f;
        video.AddComponent<AudioSource>().audioClip = new AudioClip("video soundtrack");
        video.AddComponent<PlayVideo>().material = new Material();
        Hub hub = Obj("hub", 0, 0, 0).AddComponent<Hub>();
        // The inner Obj runs first, so null_chapters is the child "chapter" under a "chapters"
        // parent.
        hub.null_chapters = Obj("chapter", 0, 0, 0, Obj("chapters", 0, 0, 0));
        hub.other_chapters = Obj("other chapter", 0, 0, 0);
    }

    static GameObject Obj(string name, float x, float y, float z, GameObject parent = null)
    {
        GameObject obj = new GameObject(name);
        // The parent is assigned before the position, so x, y, z are world coordinates. A null
        // parent leaves the object at the root.
        obj.transform.parent = parent?.transform;
        obj.transform.position = new Vector3(x, y, z);
        return obj;
    }

    /// <summary>
    /// shown defaults to true; Board and Piece pass false for labels that start hidden.
    /// </summary>
    static GameObject Ui(string name, GameObject panel = null, bool shown = true)
    {
        GameObject obj = Obj(name, 0, 0, 0, panel);
        obj.enabled = shown;
        return obj;
    }

    static FalcoEngine.Button But(string name, GameObject panel)
    {
        // Returns the Button component, not the object, as the Level fields expect.
        return Ui(name, panel).AddComponent<FalcoEngine.Button>();
    }

    static Rigidbody Body(GameObject obj, float x, float y, float z, bool isStatic)
    {
        // The scenes treat size as full box extents centred on the position: size 1 at y -0.5 has
        // its top at 0.
        Rigidbody body = obj.AddComponent<Rigidbody>();
        body.size = new Vector3(x, y, z);
        body.isStatic = isStatic;
        return body;
    }

    static AudioSource Sound(string name, string clip)
    {
        AudioSource source = Obj(name, 0, 0, 0).AddComponent<AudioSource>();
        // A null clip leaves the source empty, as the effects and table sources are.
        source.audioClip = clip == null ? null : new AudioClip(clip);
        return source;
    }

    static Vector3 Place(float pitch, float yaw)
    {
        // Pitch about the right axis applies first, then yaw about the up axis. Rotations keep
        // length, so every result lies 5 from the origin. Pitch 0 with yaw 30 stays level, 30° off
        // forward.
        return Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.AngleAxis(pitch, Vector3.right) * (Vector3.forward * 5f);
    }

    static GameObject MenuButton(Menu_scr menu, GameObject cursor, string label, int click_id, float pitch, float yaw)
    {
        GameObject obj = Obj(label + " button", 0, 0, 0);
        // Obj puts the button at the origin; this moves it onto the sphere.
        obj.transform.position = Place(pitch, yaw);
        But_scr but = obj.AddComponent<But_scr>();
        // Both labels are children of the main menu panel. But_scr swaps between them, and its
        // Start shows the idle one.
        but.stay_ = Ui(label, menu.go_pnl_menu);
        but.ready_ = Ui("> " + label + " <", menu.go_pnl_menu);
        but.cursor_ = cursor;
        // At radius 5, a reach of 0.8 is about 2·asin(0.08) ≈ 9.2° of turn.
        but.dist_ = 0.8f;
        // pl_ is the camera, where But_scr looks up Menu_scr on a click.
        but.pl_ = menu.gameObject;
        but.click_id = click_id;
        return obj;
    }

    /// <summary>
    /// Unlike MenuButton, this keeps no handle to the toggle object.
    /// </summary>
    static void SoundButton(Menu_scr menu, GameObject cursor, string label, int its_musik_but, float yaw)
    {
        GameObject obj = Obj(label + " toggle", 0, 0, 0);
        obj.transform.position = Place(0f, yaw);
        sfxBut_scr but = obj.AddComponent<sfxBut_scr>();
        but.stay_ = Ui(label + " toggle", menu.go_pnl_menu);
        but.ready_ = Ui("> " + label + " toggle <", menu.go_pnl_menu);
        but.cursor_ = cursor;
        but.dist_ = 0.8f;
        but.pl_ = menu.gameObject;
        but.its_musik_but = its_musik_but;
    }

    static GameObject Block(string name, float x, float y, float z, chaps_scr like)
    {
        GameObject block = Obj(name, x, y, z);
        Body(block, 1f, 1f, 1f, true);
        chaps_scr chaps = block.AddComponent<chaps_scr>();
        // The block shares the template's prefab and PlaySound rather than getting its own.
        chaps.cube_ = like.cube_;
        chaps.PS = like.PS;
        return block;
    }

    /// <summary>The Player script with its lives, score, sounds and panels, as both table games need.</summary>
    static Player Board(GameObject board)
    {
        Player pl = board.AddComponent<Player>();
        // There is one label per lives count; only 5/5 starts shown.
        pl.obj_0 = Ui("lives 5/5");
        pl.obj_1 = Ui("lives 4/5", null, false);
        pl.obj_2 = Ui("lives 3/5", null, false);
        pl.obj_3 = Ui("lives 2/5", null, false);
        pl.obj_4 = Ui("lives 1/5", null, false);
        pl.obj_5 = Ui("lives 0/5", null, false);
        pl.txt_score = Ui("score").AddComponent<Text>();
        pl.as_ = Sound("table sound", null);
        pl.ac_holeRed = new AudioClip("ball lost");
        pl.ac_holeColor = new AudioClip("ball potted");
        // Only the name "LINE" identifies this object; no reference to it is kept.
        Obj("LINE", 0, 0, 0);

        // GamePanels and Player point to each other through GP_ and pl_obj.
        GamePanels gp = pl.GP_ = Obj("panels", 0, 0, 0).AddComponent<GamePanels>();
        gp.pl_obj = pl;
        gp.as_ = Sound("menu sound", null);
        gp.ac_click = new AudioClip("menu click");
        // Each entry has an idle label and a "> <" ready label, all hidden. The pause and
        // game-over panels themselves start shown.
        GameObject pause = gp.pnl_fon_pause = Ui("PAUSE");
        gp.but_resume_idle = Ui("Resume", pause, false);
        gp.but_resume_ready = Ui("> Resume <", pause, false);
        gp.but_inPause_quit_idle = Ui("Quit", pause, false);
        gp.but_inPause_quit_ready = Ui("> Quit <", pause, false);
        gp.but_yesPause_inStart_idle = Ui("Yes, quit", pause, false);
        gp.but_yesPause_inStart_ready = Ui("> Yes, quit <", pause, false);
        gp.but_noQuit_inPause_idle = Ui("No", pause, false);
        gp.but_noQuit_inPause_ready = Ui("> No <", pause, false);
        GameObject over = gp.pnl_fon_gameOver = Ui("GAME OVER");
        gp.but_Restart_idle = Ui("Restart", over, false);
        gp.but_Restart_ready = Ui("> Restart <", over, false);
        gp.but_inRestart_quit_idle = Ui("Quit", over, false);
        gp.but_inRestart_quit_ready = Ui("> Quit <", over, false);
        gp.but_yesRestart_inStart_idle = Ui("Yes, quit", over, false);
        gp.but_yesRestart_inStart_ready = Ui("> Yes, quit <", over, false);
        gp.but_noQuit_inRestart_idle = Ui("No", over, false);
        gp.but_noQuit_inRestart_ready = Ui("> No <", over, false);
        return pl;
    }

    /// <summary>A spawn point on the table, not drawn.</summary>
    static Transform Spot(float x, float z)
    {
        GameObject spot = Obj("spot", x, 0.25f, z);
        // The spot is disabled, and only its transform's position is read later.
        spot.enabled = false;
        return spot.transform;
    }

    static Prefab Ball(string name, int color)
    {
        GameObject ball = Obj(name, 0, 0, 0);
        Body(ball, 0.5f, 0.5f, 0.5f, false);
        bolls b = ball.AddComponent<bolls>();
        b.color = color;
        b.dist_destyroy = 0.5f;
        // Only colour 2, the cue ball, gets WhiteBoll.
        if (color == 2)
        {
            ball.AddComponent<WhiteBoll>();
        }
        return new Prefab(ball);
    }

    static void Piece(string name, float x, float y)
    {
        GameObject piece = Obj(name, x, y, 0);
        Body(piece, 1f, 1f, 1f, false);
        Prefs prefs = piece.AddComponent<Prefs>();
        // The colour child starts shown and the grey child hidden.
        prefs.obj_color = Ui(name + " (colour)", piece);
        prefs.obj_gray = Ui(name + " (grey)", piece, false);
    }
}
