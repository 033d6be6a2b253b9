using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// What the player sees of a game, read back from the tilemaps, renderers and materials.
    /// </summary>
    public class ViewTests
    {
        [Fact]
        public void In_game_sprites_follow_the_game_and_the_background_scrolls_with_the_camera()
        {
            ContentPack pack = TestPack.Register();
            TestPack.StartGame(400);

            GameSessionBehavior session = GameSessionBehavior.Instance;
            ref readonly GameModel game = ref session.GameStateReadonly;
            Assert.Equal(SceneState.InGame, game.sceneState);
            SubItemModel player = game.players.player1.characterModel.itemModel.subItemModel;
            // The loadcue puts Galsia in the last free slot of those in use, not the first.
            SubItemModel enemy = default;
            game.enemies.Observe(in game, (in GameModel g, in ItemModel item) => { if (item.IsActive) enemy = item.subItemModel; });
            SpriteRenderer playerRenderer = session.GetView(player.objectIndex).Renderer;
            SpriteRenderer enemyRenderer = session.GetView(enemy.objectIndex).Renderer;

            Assert.Contains(playerRenderer.sprite, pack.GetEntity(TestPack.Player).GetSpriteFrames().Select(frame => frame.GetSprite()));
            Assert.Contains(enemyRenderer.sprite, pack.GetEntity(TestPack.Enemy).GetSpriteFrames().Select(frame => frame.GetSprite()));
            Assert.Equal(!player.IsFacingRight, playerRenderer.flipX);
            Assert.Equal(!enemy.IsFacingRight, enemyRenderer.flipX);
            Assert.Same(PaletteLines.GetPaletteLine(DefaultPaletteLines.Player1), playerRenderer.material.GetTexture("_Palette"));
            Assert.Same(PaletteLines.GetPaletteLine(enemy.paletteLine), enemyRenderer.material.GetTexture("_Palette"));
            // The lower of the two on screen is drawn in front (nearer the camera).
            bool playerLower = player.screenPosition.y > enemy.screenPosition.y;
            Assert.Equal(playerLower, playerRenderer.transform.localPosition.z < enemyRenderer.transform.localPosition.z);

            Vector3 camera = GameView.CameraPossitioner.position;
            Assert.Equal(new Vector2(-camera.x, camera.y) * 100, TestPack.Background.CameraPosition);
            Assert.Equal(game.cameraPosition.x, (int)System.Math.Round(-camera.x * 100));

            // A jump shows Max's shadow (entity 80) on the ground below him.
            Keyboard.current.SetKey(Key.D, true);
            Assert.True(TestPack.RunUntil(() => GameObject.Find("Shadow") != null, 10));
            Keyboard.current.SetKey(Key.D, false);
            TestPack.Frames(5);
            GameObject shadow = GameObject.Find("Shadow");
            Assert.Contains(shadow.GetComponent<SpriteRenderer>().sprite, Sprites(pack, 80));
            Assert.Same(playerRenderer.transform, shadow.transform.parent);
            Assert.True(shadow.transform.position.y < playerRenderer.transform.position.y);
            Assert.True(TestPack.RunUntil(() => GameObject.Find("Shadow") == null, 120));
        }

        [Fact]
        public void Hud_follows_the_game_from_the_stage_banner_to_game_over()
        {
            ContentPack pack = TestPack.Register();
            TestPack.StartGame(1);
            GameSessionBehavior session = GameSessionBehavior.Instance;
            // The stage banner's big letters (entity 79) come in with no HUD; it is shown once they have gone.
            Transform letters = BetweenStagesBehavior.Instance.transform;
            bool LettersShown() => Enumerable.Range(0, letters.childCount).Select(i => letters.GetChild(i).GetComponent<SpriteRenderer>())
                .Any(r => r != null && r.gameObject.activeInHierarchy && Sprites(pack, 79).Contains(r.sprite));
            Assert.True(TestPack.RunUntil(LettersShown, 60));
            Assert.False(RomHudBehaviour.Instance != null && RomHudBehaviour.Instance.IsVisible);
            Assert.True(TestPack.RunUntil(() => RomHudBehaviour.Instance != null && RomHudBehaviour.Instance.IsVisible, 300));
            Assert.False(LettersShown());
            RomHudBehaviour hud = RomHudBehaviour.Instance;
            TestPack.Frames(100);

            Tilemap map = hud.transform.GetChild(0).GetComponent<Tilemap>();
            Tilemap extra = hud.GetExtraUILayer().GetComponentInChildren<Tilemap>();
            Assert.True(Shows(map, "MAX"));
            Assert.True(Shows(map, "»»»»»0"));
            // The panel is laid out from the name: lives (icon, then one more than the lives left as a big digit) and the enemy bar below.
            (int x, int y) = Find(map, "MAX");
            x -= 3;
            y -= 3;
            Assert.Equal(89, Tile(map, x + 15, y + 2));
            Assert.Equal(BigDigit(game().players.player1.characterModel.lives + 1), Tile(map, x + 16, y + 3));
            // The clock shows the seconds last reached, as two big digits.
            int seconds = (game().timeLimit + 99) / 100;
            Assert.Equal(BigDigit(seconds / 10), Tile(map, 19, 25));
            Assert.Equal(BigDigit(seconds % 10), Tile(map, 20, 25));

            // An offensive special (Right+A) with no opponent shows no panels for the absent players 2-4.
            Keyboard.current.SetKey(Key.RightArrow, true);
            TestPack.Press(Key.A, 2);
            Keyboard.current.SetKey(Key.RightArrow, false);
            TestPack.Frames(60);
            Assert.Single(map.GetTilesBlock(map.cellBounds), tile => Glyph(tile) == 'M');

            // A punch that lands puts a big spark (entity 83, damage 8) in front and the enemy's name and bar on the HUD.
            Punch();
            GameObject spark = GameObject.Find("Entity 83");
            Assert.Contains(spark.GetComponent<SpriteRenderer>().sprite, Sprites(pack, 83));
            Assert.Equal(SpriteEffect.DefaultInFrontZOrder, spark.transform.position.z);
            TestPack.Frames(30);
            Assert.True(Shows(map, "GALSIA"));
            Assert.InRange(Tile(map, x + 2, y), 81, 88);
            Assert.Contains(90, Enumerable.Range(x + 3, 14).Select(i => Tile(map, i, y)));

            session.TogglePause(true);
            TestPack.Frames(2);
            Assert.True(Shows(extra, "P  A  U  S  E"));
            session.TogglePause(true);
            TestPack.Frames(2);
            Assert.False(Shows(extra, "P  A  U  S  E"));

            // Time over on the last life: TIME OVER, dust where Max falls (entity 84), then the continue countdown.
            EditGame((ref GameModel g) => { g.players.player1.characterModel.lives = 0; g.timeLimit = 2; });
            Assert.True(TestPack.RunUntil(() => Shows(extra, "T  I  M  E       O  V  E  R"), 10));
            Assert.True(TestPack.RunUntil(() => GameObject.Find("Entity 84") != null, 200));
            Assert.True(TestPack.RunUntil(() => Shows(extra, ">CONTINUE 2"), 300));
            Assert.True(Shows(extra, "GAME OVER"));
            TestPack.Press(Key.DownArrow);
            Assert.True(Shows(extra, ">GAME OVER"));
            TestPack.Press(Key.UpArrow);
            Assert.True(Shows(extra, ">CONTINUE 2"));

            // Choosing game over on the last player ends the game.
            TestPack.Press(Key.DownArrow);
            TestPack.Press(Key.Enter);
            Assert.True(TestPack.RunUntil(() => Shows(extra, "G  A  M  E       O  V  E  R"), 120));

            ref readonly GameModel game() => ref session.GameStateReadonly;
        }

        [Fact]
        public void Classic_sprites_stand_on_their_whole_pixel_and_stay_upright_after_a_lag_frame()
        {
            TestPack.Register();
            GameSessionConfiguration.gameMode = GameMode.Classic;
            GameSessionConfiguration.emulateClassicLag = true;
            GameSessionConfiguration.SaveToPlayerPrefs();
            TestPack.StartGame(400);

            GameSessionBehavior session = GameSessionBehavior.Instance;
            Assert.False(GameSessionConfiguration.data.hasImprovements);
            SubItemModel player = session.GameStateReadonly.players.player1.characterModel.itemModel.subItemModel;
            Transform drawn = session.GetView(player.objectIndex).Renderer.transform;
            // Without widescreen, sprites sit 3 pixels to the side they face away from.
            int offset = player.IsFacingRight ? -3 : 3;
            Assert.Equal(player.screenPosition.x >> 16, (int)System.Math.Round(drawn.localPosition.x * 100) - offset);
            Assert.Equal((0xDD0000 - player.screenPosition.y) >> 16, (int)System.Math.Round(drawn.localPosition.y * 100));

            // A random number that matches the timer makes the next frame a lag frame.
            for (int i = 0; i < 300; i++)
            {
                EditGame((ref GameModel g) => g.randomNumber = (ushort)g.globalTimer);
                TestPack.Frames(1);
                Assert.True(session.GameStateReadonly.hadLagFrame);
                Assert.Equal(1f, drawn.localScale.y);
            }
            GameSessionConfiguration.gameMode = GameMode.Anniversary;
            GameSessionConfiguration.emulateClassicLag = false;
        }

        [Fact]
        public void Display_options_are_applied_from_the_saved_settings()
        {
            TestPack.Register();
            GameSessionConfiguration.filter = Filter.Vga;
            GameSessionConfiguration.useDarkerColors = true;
            GameSessionConfiguration.scanlines = 0.75f;
            GameSessionConfiguration.stretchImage = false;
            GameSessionConfiguration.SaveToPlayerPrefs();
            GameSessionConfiguration.filter = Filter.None;
            GameSessionConfiguration.useDarkerColors = false;
            GameSessionConfiguration.scanlines = 0;
            GameSessionConfiguration.stretchImage = true;

            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            TestPack.Frames(90);

            var crt = GameObject.Find("Post Effects").GetComponent<RetroTVFX.CRTEffect>();
            Assert.True(crt.gameObject.activeSelf);
            Assert.Equal(RetroTVFX.VideoType.VGA, crt.VideoMode);
            Assert.True(crt.EnablePixelMask);
            ScanlinesEffect scanlines = GameObject.Find("Scanlines").GetComponent<ScanlinesEffect>();
            Assert.Equal(0.25f, scanlines.hardness, 3);
            // VGA has its own pixel mask: the darkener stays off.
            Assert.Null(GameObject.Find("Darkener"));
            // Stretching is always on, whatever was saved.
            Assert.True(GameObject.Find("Pixel Perfect Camera").GetComponent<UnityEngine.U2D.PixelPerfectCamera>().stretchFill);
        }

        private static System.Collections.Generic.IEnumerable<UnityEngine.Sprite> Sprites(ContentPack pack, int entity) =>
            pack.GetEntity(entity).GetSpriteFrames().Select(frame => frame.GetSprite());

        internal static int BigDigit(int digit) => 60 + 2 * digit;

        // Changes the session's present state, as a loaded state would.
        internal static void EditGame(GameplayTests.GameEdit edit)
        {
            GameSessionBehavior session = GameSessionBehavior.Instance;
            var game = StructTools.RawDeserialize<GameModel>(session.SerializeGameState(-1, false));
            edit(ref game);
            var bytes = new MemoryStream();
            using (var gzip = new GZipStream(bytes, CompressionMode.Compress, true))
                gzip.Write(StructTools.RawSerialize(game));
            session.DeserializeGameState(bytes.ToArray(), false, session.CurrentFrame);
        }

        // Walks Max (arrow keys) next to Galsia on her line, faces her and punches (S).
        private static void Punch()
        {
            ref readonly GameModel game = ref GameSessionBehavior.Instance.GameStateReadonly;
            ItemModel enemy = default;
            for (int i = 0; i < 300; i++)
            {
                game = ref GameSessionBehavior.Instance.GameStateReadonly;
                game.enemies.Observe(in game, (in GameModel g, in ItemModel item) => { if (item.IsActive) enemy = item; });
                IntVector2Model max = game.players.player1.characterModel.itemModel.position;
                int dx = (enemy.position.x - max.x) >> 16, dy = (enemy.position.y - max.y) >> 16;
                Keyboard.current.SetKey(Key.RightArrow, dx > 20);
                Keyboard.current.SetKey(Key.LeftArrow, dx < -20);
                Keyboard.current.SetKey(Key.DownArrow, dy > 1);
                Keyboard.current.SetKey(Key.UpArrow, dy < -1);
                if (System.Math.Abs(dx) <= 20 && System.Math.Abs(dy) <= 1)
                {
                    TestPack.Frames(1);
                    TestPack.Press(dx > 0 ? Key.RightArrow : Key.LeftArrow, 1);
                    break;
                }
                Engine.Frame();
            }
            TestPack.Press(Key.S, 2);
        }

        // The full-size cell's tile index (-1: none); the tilemap's cells are half size.
        internal static int Tile(Tilemap map, int x, int y) => Index(map.GetTilesBlock(new BoundsInt(new Vector3Int(2 * x, 2 * y, 0), new Vector3Int(1, 1, 1)))[0]);

        // The full-size cell where the text starts.
        private static (int x, int y) Find(Tilemap map, string text)
        {
            BoundsInt bounds = map.cellBounds;
            for (int y = bounds.position.y & ~1; y < bounds.position.y + bounds.size.y; y += 2)
            {
                for (int x = bounds.position.x & ~1; x < bounds.position.x + bounds.size.x; x += 2)
                {
                    if (Enumerable.Range(0, text.Length).All(i => Glyph(map.GetTilesBlock(new BoundsInt(new Vector3Int(x + 2 * i, y, 0), new Vector3Int(1, 1, 1)))[0]) == text[i]))
                        return (x / 2, y / 2);
                }
            }
            return (int.MinValue, int.MinValue);
        }

        // The text of every row of cells, read as the HUD font: full-size letters sit every other cell.
        private static bool Shows(Tilemap map, string text)
        {
            BoundsInt bounds = map.cellBounds;
            TileBase[] tiles = map.GetTilesBlock(bounds);
            for (int y = 0; y < bounds.size.y; y++)
            {
                for (int step = 1; step <= 2; step++)
                {
                    for (int start = 0; start < step; start++)
                    {
                        var row = new StringBuilder();
                        for (int x = start; x < bounds.size.x; x += step)
                            row.Append(Glyph(tiles[x + bounds.size.x * y]));
                        if (row.ToString().Contains(text))
                            return true;
                    }
                }
            }
            return false;
        }

        private static int Index(TileBase tile) => tile is Tile t && t.sprite != null ? ((int)t.sprite.rect.x - 1) / 10 : -1;

        internal static char Glyph(TileBase tile)
        {
            int index = Index(tile);
            if (index >= 16 && index <= 25) return (char)('0' + index - 16);
            if (index >= 33 && index <= 58) return (char)('A' + index - 33);
            return index switch { 0 => ' ', 8 => '(', 9 => ')', 11 => '>', 13 => '-', 14 => '.', 15 => '/', 26 => '*', 27 => '»', -1 => ' ', _ => '#' };
        }
    }
}
