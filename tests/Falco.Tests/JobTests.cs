/*
 * Plays each scene through the input helpers as a player would. Each test checks the tagged lines
 * the scene prints ([show], [text], [sound], [log], [removed]) and the values it saves in
 * PlayerPrefs. There is one test each for the menu, a level, the table, the stacker and the
 * samples.
 */
using FalcoEngine;
using Xunit;

namespace Falco.Tests
{
    public class JobTests : FalcoTest
    {
        [Fact]
        public void Menu_toggles_music_and_starts_a_new_game()
        {
            Open("Scenes/Menu.scene");
            // Looking 30 degrees right aims at the music switch; once music is shown off,
            // status_music reads 1.
            Look(30, 0);
            Click(0);
            Assert.Contains("[show] music: off", Shown);
            Look(-30, -20);
            Click(0);
            Host.Frame();

            Assert.Equal("Scenes/Level.scene", SceneManager.loadedScene);
            Assert.Equal(1, PlayerPrefs.GetInt("status_music"));
            Assert.Equal(1, PlayerPrefs.GetInt("cur_level_contin"));
        }

        [Fact]
        public void Level_adds_and_removes_a_cube_pauses_and_reaches_the_finish()
        {
            Open("Scenes/Level.scene");
            // Looking 80 degrees down aims at the floor: a left click places a cube there and a
            // right click removes it.
            Look(0, -80);
            Click(0);
            Assert.Contains("[sound] cube placed", Shown);
            Assert.Contains("[show] crosshair: add", Shown);
            Click(1);
            Assert.Contains("[removed] cube", Shown);
            Key(ScanCode.Escape);
            Assert.Contains("[show] pause menu", Shown);
            Host.Click("Resume");
            Host.Frame();
            Assert.Contains("[hide] pause menu", Shown);

            // Two more left clicks reach the finish. Level.scene holds level 1, so the next scene
            // is Level_1.scene and progress becomes 2.
            Click(0);
            Click(0);
            Host.Frames(2);

            Assert.Equal("Scenes/Level_1.scene", SceneManager.loadedScene);
            Assert.Equal(2, PlayerPrefs.GetInt("cur_level_contin"));
        }

        [Fact]
        public void Table_pots_a_coloured_ball_and_a_red_one_costs_a_life()
        {
            Open("Scenes/Table.scene");
            // Holding A for 40 frames, then waiting 60 frames, pots a coloured ball for a score of
            // 1; D done the same way pots a red ball.
            Key(ScanCode.A, 40);
            Host.Frames(60);
            Assert.Contains("[text] score: Record score: 1 Score: 1", Shown);
            Key(ScanCode.D, 40);
            Host.Frames(60);

            Assert.Contains("[show] lives 4/5", Shown);
            Assert.Equal(1, PlayerPrefs.GetInt("record_score"));
        }

        [Fact]
        public void Stacker_ends_the_game_on_a_lost_piece_and_freezes_a_landed_one()
        {
            Open("Scenes/Stacker.scene");
            // After 300 frames without input, piece 2 is lost, which ends the game. Piece 1 has
            // landed and frozen, so cur_hight equals 0.5 to two decimal places.
            Host.Frames(300);

            Assert.Contains("[show] GAME OVER", Shown);
            Assert.Null(GameObject.Find("piece 2"));
            Assert.Contains("[show] piece 1 (grey)", Shown);
            Assert.Contains("[log] Freez", Shown);
            Assert.Equal(0.5f, GameObject.Find("Player").GetComponent<Player>().cur_hight, 2);
        }

        [Fact]
        public void Samples_mirror_typed_text_restart_the_video_sound_and_log_the_hub()
        {
            Open("Scenes/Samples.scene");
            Host.Type("hi");
            Host.Frame();
            Key(ScanCode.Return);
            Host.Frames(120);

            Assert.Contains("[text] label: hi", Shown);
            Assert.Contains("[text] label: HI", Shown);
            Assert.Contains("[sound] video soundtrack", Shown);
            Assert.Contains("[log] go_attach:other chapter", Shown);
        }
    }
}
