using System.Linq;
using System.Text;
using Sor2NewEra.Gameplay;
using UnityEngine;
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
        }

        [Fact]
        public void Hud_shows_the_player_the_clock_and_pause()
        {
            TestPack.Register();
            TestPack.StartGame(400);
            RomHudBehaviour hud = RomHudBehaviour.Instance;
            Tilemap map = hud.transform.GetChild(0).GetComponent<Tilemap>();

            Assert.True(hud.IsVisible);
            Assert.True(Shows(map, "MAX"));
            Assert.True(Shows(map, "»»»»»0"));

            GameSessionBehavior.Instance.TogglePause(true);
            TestPack.Frames(2);
            Tilemap extra = hud.GetExtraUILayer().GetComponentInChildren<Tilemap>();
            Assert.True(Shows(extra, "P  A  U  S  E"));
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

        private static char Glyph(TileBase tile)
        {
            int index = Index(tile);
            if (index >= 16 && index <= 25) return (char)('0' + index - 16);
            if (index >= 33 && index <= 58) return (char)('A' + index - 33);
            return index switch { 0 => ' ', 27 => '»', 14 => '.', 13 => '-', 11 => '>', -1 => ' ', _ => '#' };
        }
    }
}
