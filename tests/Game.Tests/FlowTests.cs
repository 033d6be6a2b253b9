using System.IO;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// The whole game from the start's own scenes, driven by key presses.
    /// </summary>
    [Collection("Engine")]
    public class FlowTests
    {
        [Fact]
        public void Boot_title_menus_select_a_game_the_ending_and_credits_back_to_the_title()
        {
            StringWriter log = new StringWriter();
            // The pack's one scene is the last: clearing it ends the game.
            TestPack.Register().Levels[0].Scenes[0].SceneExitCodeId = SceneExitController.SceneExitType.EndGame;
            Engine.Output = log;
            PlayerPrefs.SetString(LoadingBehaviour.RomPathPrefsKey, TestPack.WriteSyntheticRom());
            // A first launch's pick (Blaze), whatever the tests before left in the static settings.
            GameSessionConfiguration.playersId = new[] { 2, -1, -1, -1 };

            // Intro, then the disclaimer loads the remembered ROM and waits for any key.
            SceneManager.LoadScene(0);
            Assert.True(TestPack.RunUntil(() => log.ToString().Contains("(press any button to continue)"), 900), log.ToString());
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Title screen"), 300), log.ToString());

            // The title waits; any button goes to the main menu.
            TestPack.Frames(120);
            Assert.True(MenuTests.Shown("Title screen"));
            TestPack.Press(Key.Space);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Main menu"), 300), log.ToString());

            // OPTIONS and back.
            TestPack.Frames(90);
            TestPack.Press(Key.DownArrow);
            TestPack.Frames(10);
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Options"), 300), log.ToString());
            TestPack.Frames(90);
            TestPack.Press(Key.Escape);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Main menu"), 300), log.ToString());

            // PLAY MODE: LOCAL, then Max is ready on the select screen.
            TestPack.Frames(90);
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Select screen"), 300), log.ToString());
            TestPack.Frames(90);
            TestPack.Press(Key.LeftArrow);
            TestPack.Frames(10);
            TestPack.Press(Key.LeftArrow);
            TestPack.Frames(10);
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Game session"), 600), log.ToString());

            // Walk up to Galsia and punch until the scene is clear.
            GameSessionBehavior session = GameSessionBehavior.Instance;
            Assert.Equal(TestPack.Player, GameSessionConfiguration.playersId[0]);
            Assert.True(TestPack.RunUntil(() => session.IsGameRunning && session.GameStateReadonly.sceneState == SceneState.InGame, 900), log.ToString());
            int startX = session.GameStateReadonly.players.player1.characterModel.itemModel.position.x;
            Keyboard.current.SetKey(Key.RightArrow, true);
            TestPack.Frames(40);
            Keyboard.current.SetKey(Key.RightArrow, false);
            Assert.True(session.GameStateReadonly.players.player1.characterModel.itemModel.position.x > startX);
            for (int i = 0; i < 400 && GameSessionBehavior.Instance == session && session.GameStateReadonly.sceneState == SceneState.InGame; i++)
            {
                Punch(session);
            }
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Ending screens"), 3000), log.ToString());

            // The ending, the credits, and back to the title.
            TestPack.Frames(120);
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Credits"), 300), log.ToString());
            TestPack.Frames(120);
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => MenuTests.Shown("Title screen"), 300), log.ToString());
        }

        // Lines up with the first enemy on screen, then punches it.
        internal static void Punch(GameSessionBehavior session)
        {
            GameModel game = session.GameStateReadonly;
            IntVector2Model player = game.players.player1.characterModel.itemModel.position;
            IntVector2Model? enemy = null;
            game.enemies.Observe(in game, (in GameModel _, in ItemModel item) => { if (item.IsActive) enemy ??= item.position; });
            if (enemy == null)
            {
                TestPack.Frames(10);
                return;
            }
            int dx = (enemy.Value.x - player.x) >> 16;
            int dy = (enemy.Value.y - player.y) >> 16;
            Key key = System.Math.Abs(dy) > 2 ? (dy < 0 ? Key.UpArrow : Key.DownArrow) : System.Math.Abs(dx) > 30 ? (dx < 0 ? Key.LeftArrow : Key.RightArrow) : Key.S;
            if (key == Key.S)
            {
                TestPack.Press(dx < 0 ? Key.LeftArrow : Key.RightArrow, 1);
            }
            TestPack.Press(key, 3);
            TestPack.Frames(6);
        }
    }
}
