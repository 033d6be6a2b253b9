/*
 * Keeps one player's panel in a tile-based HUD up to date: the player's icon, name, health bar,
 * lives and score, a second bar for another character they face, and the blinking continue,
 * game-over and select-player prompts. Outside code writes the public fields, and `Redraw` and the
 * interpolation methods turn them into tiles. Health values ease toward target values each frame
 * through `UpdateHealth`, and a tile bar is redrawn only when the value moves. The other bar gets
 * its target health by observing `otherObjectId` in the game state through `OnCharacterInfo`. It
 * stays blank after `ClearOtherHealthbar` until `DrawOtherName` runs again. Prompts run as
 * coroutines on the `RomUIBehaviour`, and each start method first stops the running one, so a HUD
 * has at most one prompt at a time.
 */
using UnityEngine;


namespace Sor2NewEra.Gameplay {
    internal class RomPlayerHud {
        /// <summary>
        /// A value of -1 for pack and entity type means no character is assigned, and `GameOvered`
        /// treats a negative entity type as game over. `playerNumber` is the constructor index and
        /// picks the icon's palette line when colored icons are on.
        /// </summary>
        public int playerPack,
            playerNumber,
            playerEntityType;

        /// <summary>
        /// Eased toward `playerTargetHealth` and truncated to an int when drawn.
        /// </summary>
        public float playerHealth;

        /// <summary>
        /// All start at -1. A `playerLives` of -1 is drawn as zero lives, because lives are shown
        /// as `playerLives + 1`.
        /// </summary>
        public int playerTargetHealth,
            playerScore,
            playerLives;

        public int otherPack,
            otherObjectId,
            otherPaletteLine,
            otherEntityType;
        public string otherDisplayName;

        /// <summary>
        /// Eased toward `otherTargetHealth`, which `OnCharacterInfo` sets.
        /// </summary>
        public float otherHealth;

        /// <summary>
        /// If `otherMaximumHealth` is -1, the bar fills all 13 tiles with no end cap. Otherwise it
        /// spans `maxHealth / 8` tiles followed by an end tile.
        /// </summary>
        public int otherLives,
            otherTargetHealth,
            otherMaximumHealth;

        /// <summary>
        /// Seconds until the other bar is cleared. Only positive values count down, and -1 turns
        /// the countdown off.
        /// </summary>
        public float timeLeftToDropOther;

        /// <summary>
        /// Measured in tiles. The icon code turns tiles into pixels at 8 per tile and into world
        /// units at 0.01 per pixel.
        /// </summary>
        private Vector2Int basePosition; //pixel 8
        private RomUIBehaviour uiMap;

        private SpriteRenderer iconSpriteRenderer;
        private SpriteRenderer otherIconSpriteRenderer;
        private GameObject iconObject,
            otherIconObject;

        /// <summary>
        /// This is null when no prompt is blinking. `ContinueOrGameOverCoroutine` also sets it back
        /// to null when a limited prompt finishes.
        /// </summary>
        private Coroutine gameOverCoroutine;
        public HudContinueEffect.ContinueState gameOverState;

        /// <summary>
        /// `Inactive` is the same value that `StopGameOverCoroutine` stores when it cancels a
        /// prompt that is not game over.
        /// </summary>
        internal static class GameOverState {
            /// <summary>
            /// No prompt of this HUD is shown or blinking.
            /// </summary>
            public const HudContinueEffect.ContinueState Inactive = HudContinueEffect.ContinueState.SelectionComplete;
        }

        private bool clearedOtherHealthbar; // once the other player has been marked as dead this gets set to true to prevent any more messages from the game that could otherwise set the info as no player.

        /// <summary>
        /// Health rises at 120 units per second and falls at 60 per second, scaled by
        /// `Time.deltaTime`.
        /// </summary>
        const float HealthAddStep = 120,
            HealthSubtractStep = 60;

        const int MaxEnemyLives = 4;

        /// <summary>
        /// Scores are clamped to six digits, or to seven digits when improvements are on.
        /// </summary>
        private int MaxScore => GameSessionConfiguration.data.hasImprovements ? 9999999 : 999999;
        /// <summary>
        /// Only with improvements and a score above 999999 does the score widen to 7 characters.
        /// The name offset then shrinks from 3 to 2, which moves the name and the score one tile
        /// left to make room for the extra digit.
        /// </summary>
        private int ScorePadding => GameSessionConfiguration.data.hasImprovements && playerScore > 999999 ? 7 : 6;
        private int NamePadding => GameSessionConfiguration.data.hasImprovements && playerScore > 999999 ? 2 : 3;

        /// <summary>
        /// Drawn health is capped at 104, and `(104 / 2) / 4` gives 13 tiles, which is why the full
        /// bar is 13 tiles wide.
        /// </summary>
        const int HealthPerTile = 4,
            TotalHealthTiles = 13;

        /// <summary>
        /// The column where right-hand panels start.
        /// </summary>
        static int BasePositionX => GameSessionConfiguration.data.hasImprovements ? 22 : 21;

        public Vector2Int BasePosition {
            get => basePosition;
            // Places the player icon two rows above `basePosition` and the other icon on the
            // `basePosition` row itself, both 2 pixels in from the tile corner. Both icon objects
            // must already exist before this is assigned.
            set {
                basePosition = value;
                iconObject.transform.localPosition = new Vector3((basePosition.x * 8) + 2, (basePosition.y + 2) * 8 + 2, 0) * 0.01f;
                otherIconObject.transform.localPosition = new Vector3((basePosition.x * 8) + 2, basePosition.y * 8 + 2, 0) * 0.01f;
            }
        }
        /// <summary>
        /// True when no character is assigned, or when lives are below zero, no prompt is running
        /// and the state is `GameOver`. During the game-over blink the coroutine is still non-null,
        /// so this only becomes true after the blink ends.
        /// </summary>
        public bool GameOvered => playerEntityType < 0 || (playerLives < 0 && gameOverCoroutine == null && gameOverState == HudContinueEffect.ContinueState.GameOver);

        public RomPlayerHud(RomUIBehaviour uiMap, int index) {
            this.uiMap = uiMap;
            // Even indexes go on the left and odd indexes on the right, and each pair sits two
            // rows lower. For example, index 0 gives (1, 23) and index 3 gives (1 +
            // `BasePositionX`, 21).
            basePosition = new Vector2Int(1 + (index % 2) * BasePositionX, 23 - (index / 2) * 2);

            // On wide screens, left panels move 3 tiles left and right panels move 2 tiles right.
            if (GameSessionConfiguration.data.hasWideScreen) {
                basePosition.x += index % 2 == 0 ? -3 : 2;
            }

            iconObject = new GameObject("Icon Player " + index);
            iconObject.layer = UnityLayers.UI;
            iconSpriteRenderer = iconObject.AddComponent<SpriteRenderer>();
            iconSpriteRenderer.material = ViewConstants.PaletteIndexedMaterial;
            iconObject.transform.SetParent(uiMap.transform, false);

            otherIconObject = new GameObject("Icon Enemy " + index);
            otherIconObject.layer = UnityLayers.UI;
            otherIconSpriteRenderer = otherIconObject.AddComponent<SpriteRenderer>();
            otherIconSpriteRenderer.material = ViewConstants.PaletteIndexedMaterial;
            otherIconObject.transform.SetParent(uiMap.transform, false);

            // Assigns through the property so the newly created icons get their positions.
            BasePosition = basePosition;

            // The -1 values mark the fields as unset until outside code fills them in.
            playerTargetHealth = -1;

            playerScore = -1;
            playerLives = -1;

            otherLives = -1;
            otherTargetHealth = -1;
            otherMaximumHealth = -1;

            timeLeftToDropOther = -1;

            playerPack = -1;
            playerNumber = index;
            playerEntityType = -1;

            otherPack = -1;
            otherObjectId = -1;
            otherEntityType = -1;
        }

        /// <summary>
        /// Destroys the two icon objects that the constructor created. Tiles are not touched.
        /// </summary>
        public void Cleanup() {
            if (iconObject != null) {
                Object.Destroy(iconObject);
            }
            if (otherIconObject != null) {
                Object.Destroy(otherIconObject);
            }
        }

        /// <summary>
        /// Draws the player part in full. The other bar is redrawn only when
        /// `UpdateOtherHealthInterpolation` moves its health or clears it.
        /// </summary>
        public void Redraw(HalfSizeTilemap tilemap) {
            DrawPlayerName(uiMap);
            DrawPlayerHealth(tilemap);
            DrawPlayerLives(tilemap);
            DrawPlayerScore();

            UpdateOtherHealthInterpolation(tilemap);
        }

        /// <summary>
        /// Blanks a 16 by 2 area on rows y and y+1. For each cell it sets the whole-tile position
        /// and the three half-offset positions. Setting `clearedOtherHealthbar` makes the other-bar
        /// methods return early until `DrawOtherName` resets it.
        /// </summary>
        public void ClearOtherHealthbar(HalfSizeTilemap tilemap) {
            for (int i = 0; i < 16; i++) {
                for (int j = 0; j < 2; j++) {
                    tilemap.SetTile(basePosition.x + i, basePosition.y + j, 0);
                    tilemap.SetFloatTile(basePosition.x + i + 0.5f, basePosition.y + j, 0);
                    tilemap.SetFloatTile(basePosition.x + i + 0.5f, basePosition.y + j + 0.5f, 0);
                    tilemap.SetFloatTile(basePosition.x + i, basePosition.y + j + 0.5f, 0);
                }
            }
            otherObjectId = -1;
            timeLeftToDropOther = -1;

            clearedOtherHealthbar = true;
            otherIconSpriteRenderer.sprite = null;
        }

        /// <summary>
        /// Does nothing when `ContentPacks.Get` returns null for `playerPack`.
        /// </summary>
        public void DrawPlayerName(RomUIBehaviour uiMap) {
            var pack = ContentPacks.Get(playerPack);
            if (pack == null) {
                return;
            }
            var entity = pack.GetEntity(playerEntityType);
            var sprite = entity.GetIconSprite().GetSprite();
            var paletteLine = PaletteLines.GetPaletteLine(GameSessionConfiguration.visualEnhancements.HasFlag(GameSessionConfiguration.VisualEnhancements.ColoredIcons) ? PaletteLines.GetPaletteLineForPlayerId(playerNumber) : 0);

            // Writes the palette texture only when it differs from the current one. Because
            // `Renderer.material` gives each renderer its own material instance, every icon keeps
            // its own palette.
            if (paletteLine != iconSpriteRenderer.material.GetTexture("_Palette")) {
                iconSpriteRenderer.material.SetTexture("_Palette", paletteLine);
            }

            iconSpriteRenderer.sprite = sprite;
            // Names shorter than 5 characters always start 3 tiles in. Longer names follow
            // `NamePadding`, and at most 6 characters are drawn.
            var namePadding = entity.Name.Length < 5 ? 3 : NamePadding;
            uiMap.DrawText(basePosition.x + namePadding, basePosition.y + 3, entity.Name, 6);
        }
        /// <summary>
        /// Clamps the score to `MaxScore` and left-pads it to `ScorePadding` characters with '»'.
        /// For example, 1234 with padding 6 becomes "»»1234". It is drawn 6 tiles after the name
        /// offset.
        /// </summary>
        public void DrawPlayerScore() {
            var score = playerScore;
            if (score > MaxScore) {
                score = MaxScore;
            }

            var scoreText = score.ToString().PadLeft(ScorePadding, '»');
            uiMap.DrawText(basePosition.x + NamePadding + 6, basePosition.y + 3, scoreText, ScorePadding);
        }

        /// <summary>
        /// Shows `playerLives + 1`, clamped to 0–9, or 0–99 on wide screens. Zero clears the digit
        /// columns on both rows and skips the marker tile. Otherwise tile 89 goes at column 15 and
        /// the big digits start at column 16.
        /// </summary>
        public void DrawPlayerLives(SimpleTilemap tilemap) {
            var isWideScreen = GameSessionConfiguration.data.hasWideScreen;
            var maxTiles = isWideScreen ? 99 : 9;
            var lives = Mathf.Clamp(playerLives + 1, 0, maxTiles);

            if (lives == 0) {
                var sizeInTiles = isWideScreen ? 2 : 1; // the double drawn numbers take up 16 width, so we clear 2 if big
                uiMap.ClearRow(basePosition.x + 16, basePosition.y + 2, sizeInTiles);
                uiMap.ClearRow(basePosition.x + 16, basePosition.y + 3, sizeInTiles);
                return;
            }

            tilemap.SetTile(basePosition.x + 15, basePosition.y + 2, 89);

            var start = basePosition.x + 16;

            // For example, 12 lives draws 1 at column 16 and then 2 at column 17. A single digit
            // is drawn at column 16 and column 17 is cleared, removing any leftover second digit.
            if (isWideScreen) {
                if (lives > 9) {
                    uiMap.DrawBigNumber(start, basePosition.y + 2, lives / 10);
                    lives %= 10;
                    start++;
                }
                else {
                    uiMap.ClearRow(start + 1, basePosition.y + 2, 1);
                    uiMap.ClearRow(start + 1, basePosition.y + 3, 1);
                }
            }

            uiMap.DrawBigNumber(start, basePosition.y + 2, lives);
        }

        /// <summary>
        /// Health is raised by 1, capped at 104 and halved, and each tile holds 4 of the result.
        /// For example, 50 becomes 51 and then 25, which draws 6 full `baseTile` tiles and one
        /// partial `baseTile + 1` tile. A health of -1 or less draws no filled tiles.
        /// </summary>
        private void DrawHealth(SimpleTilemap tilemap, int y, int health, int baseTile, int maxHealth = -1) {
            health += 1; // behavior logic is weird so we 1 all numbers to make it more sensible

            if (health > 104) {
                health = 104;
            }

            health /= 2;

            int tileCount = 0;
            var bottomTile = basePosition.x + 2;

            while (health > 0) {
                var tileToDraw = baseTile;
                if (health < HealthPerTile) {
                    tileToDraw += health % HealthPerTile;
                }

                tilemap.SetTile(bottomTile + tileCount, y, tileToDraw);
                tileCount++;
                health -= HealthPerTile;
            }

            // Pads with empty tile 80 up to 13 tiles, or up to `maxHealth / 8` tiles when a
            // maximum is given.
            int emptyUpto = maxHealth < 0 ? TotalHealthTiles : maxHealth / 8;
            for (; tileCount < emptyUpto; tileCount++) {
                tilemap.SetTile(bottomTile + tileCount, y, 80);
            }

            // When a maximum is given, the end cap tile 90 follows the bar, and the columns after
            // it up to 14 are cleared.
            if (maxHealth >= 0) {
                tilemap.SetTile(bottomTile + tileCount, y, 90);
                tileCount += 1;
                for (; tileCount < 14; tileCount++) {
                    tilemap.SetTile(bottomTile + tileCount, y, 0); //clear
                }
            }
        }

        /// <summary>
        /// With `includeBarEnd`, the maximum is 104, which gives 13 tiles plus an end cap.
        /// </summary>
        public void DrawPlayerHealth(SimpleTilemap tilemap, bool includeBarEnd = false) {
            var maxHealth = includeBarEnd ? 104 : -1;
            DrawHealth(tilemap, basePosition.y + 2, (int)playerHealth, 81, maxHealth);
        }
        /// <summary>
        /// Stops any prompt and clears the player rows. It then writes both CONTINUE and GAME OVER
        /// and leaves the state at `SelectContinue`. With `compressedVersion`, GAME OVER goes on
        /// row y+2 instead of y+1.
        /// </summary>
        public void DrawContinueGameover(RomUIBehaviour uiMap, int numContinues, bool isGameOver, bool compressedVersion) {
            StopGameOverCoroutine(uiMap, uiMap.tilemap);

            Clear(uiMap.tilemap, false);
            var yOffset = compressedVersion ? 2 : 1;

            uiMap.DrawText(basePosition.x + 4, basePosition.y + 3, "CONTINUE " + numContinues);
            uiMap.DrawText(basePosition.x + 4, basePosition.y + yOffset, "GAME OVER");

            // Puts the ">" cursor beside GAME OVER when `isGameOver` is true and beside CONTINUE
            // otherwise. Two spaces erase the cursor from the other row.
            int gameOverPosition = isGameOver ? yOffset : 3;
            int continuePosition = isGameOver ? 3 : yOffset;

            uiMap.DrawText(basePosition.x + 2, basePosition.y + gameOverPosition, " >");
            uiMap.DrawText(basePosition.x + 2, basePosition.y + continuePosition, "  ");

            gameOverState = HudContinueEffect.ContinueState.SelectContinue;
        }

        /// <summary>
        /// Icon colors follow `otherPaletteLine` only when both improvements and `ColoredIcons` are
        /// on, and a negative line falls back to 0. Resetting `clearedOtherHealthbar` here is what
        /// lets the other bar draw again after a clear.
        /// </summary>
        public void DrawOtherName(HalfSizeTilemap tilemap) {
            var sprite = ContentPacks.Get(otherPack).GetEntity(otherEntityType).GetIconSprite().GetSprite();

            var paletteIndex = GameSessionConfiguration.data.hasImprovements && GameSessionConfiguration.visualEnhancements.HasFlag(GameSessionConfiguration.VisualEnhancements.ColoredIcons) ? otherPaletteLine : 0;

            if (otherPaletteLine < 0) {
                paletteIndex = 0;
            }

            var paletteLine = PaletteLines.GetPaletteLine(paletteIndex);

            if (paletteLine != otherIconSpriteRenderer.material.GetTexture("_Palette")) {
                otherIconSpriteRenderer.material.SetTexture("_Palette", paletteLine);
            }
            otherIconSpriteRenderer.sprite = sprite;
            uiMap.DrawText(basePosition.x + 3, basePosition.y + 1, otherDisplayName, 8);
            clearedOtherHealthbar = false;
        }
        /// <summary>
        /// Skipped after a clear or when the other character is a player. It draws up to 4 tile-26
        /// marks leftward from column 14 and blanks the rest of the 4 slots. For example, 2 lives
        /// fills columns 14 and 13 and clears 12 and 11.
        /// </summary>
        public void DrawOtherLives(SimpleTilemap tilemap) {
            if (clearedOtherHealthbar || GameModel.IsPlayer(otherObjectId)) {
                return;
            }

            var visualLives = otherLives;
            if (visualLives > MaxEnemyLives) {
                visualLives = MaxEnemyLives;
            }

            int i = 0;
            for (; i < visualLives; i++) {
                tilemap.SetTile(basePosition.x + (14 - i), basePosition.y + 1, 26);
            }
            for (; i < MaxEnemyLives; i++) {
                tilemap.SetTile(basePosition.x + (14 - i), basePosition.y + 1, 0);
            }
        }
        /// <summary>
        /// A negative id clears the bar and marks it cleared. Non-player characters with lives left
        /// use tile set 85, and all others use 81 like the player bar.
        /// </summary>
        public void DrawOtherHealth(HalfSizeTilemap tilemap) {
            if (clearedOtherHealthbar) {
                return;
            }
            if (otherObjectId < 0) {
                ClearOtherHealthbar(tilemap);
                return;
            }
            var tileset = 81;
            if (!GameModel.IsPlayer(otherObjectId) && otherLives > 0) {
                tileset = 85;
            }

            DrawOtherLives(tilemap);
            DrawHealth(tilemap, basePosition.y, (int)otherHealth, tileset, otherMaximumHealth);
        }

        /// <summary>
        /// Skipped when no character is assigned or lives are below zero.
        /// </summary>
        public void UpdatePlayerHealthInterpolation(SimpleTilemap tilemap) {
            if (playerEntityType == -1 || playerLives < 0) {
                return;
            }
            if (UpdateHealth(ref playerHealth, playerTargetHealth)) {
                DrawPlayerHealth(tilemap);
            }
        }

        /// <summary>
        /// Steps toward the target without overshooting, thanks to the Max and Min clamps, so
        /// equality is reached exactly. For example, 100 with a target of 50 and a frame of 0.1
        /// seconds becomes 94. It returns false only when the value already equals the target.
        /// </summary>
        private bool UpdateHealth(ref float health, float target) {
            if (health > target) {
                health = Mathf.Max(target, health - HealthSubtractStep * Time.deltaTime);
            }
            else if (health < target) {
                health = Mathf.Min(target, health + HealthAddStep * Time.deltaTime);
            }
            else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The drop countdown runs first, and a clear ends the update. Characters are observed only
        /// for ids above zero and while the session is initialized, with `OnCharacterInfo` passed
        /// as the callback.
        /// </summary>
        public void UpdateOtherHealthInterpolation(HalfSizeTilemap tilemap) {
            if (clearedOtherHealthbar) {
                return;
            }

            if (timeLeftToDropOther > 0) {
                timeLeftToDropOther -= Time.deltaTime;
                if (timeLeftToDropOther <= 0) {
                    ClearOtherHealthbar(tilemap);
                    return;
                }
            }

            if (otherEntityType == -1) {
                return;
            }
            if (GameSessionBehavior.Instance != null && GameSessionBehavior.Instance.IsInitialized && otherObjectId > 0) {
                var game = GameSessionBehavior.Instance.GameStateReadonly;
                game.ObserveCharacter(otherObjectId, OnCharacterInfo);
            }

            if (UpdateHealth(ref otherHealth, otherTargetHealth)) {
                DrawOtherHealth(tilemap);
            }
        }

        /// <summary>
        /// A `GameOver` state is kept so that `GameOvered` can still become true, and any other
        /// state becomes `SelectionComplete`. The player rows are cleared in every case.
        /// </summary>
        public void StopGameOverCoroutine(MonoBehaviour behaviour, HalfSizeTilemap tilemap) {
            if (gameOverCoroutine != null) {
                behaviour.StopCoroutine(gameOverCoroutine);
            }
            gameOverCoroutine = null;
            if (gameOverState != HudContinueEffect.ContinueState.GameOver) {
                gameOverState = HudContinueEffect.ContinueState.SelectionComplete;
            }
            Clear(tilemap, false);
        }

        /// <summary>
        /// The blink runs 8 cycles. `GameOvered` stays false until the coroutine clears
        /// `gameOverCoroutine`.
        /// </summary>
        public void StartGameOver(RomUIBehaviour uiLayer) {
            StopGameOverCoroutine(uiLayer, uiLayer.tilemap);
            gameOverCoroutine = uiLayer.StartCoroutine(GameOverCoroutine(uiLayer));
            gameOverState = HudContinueEffect.ContinueState.GameOver;
        }

        public void StartPressTwoUpStart(RomUIBehaviour uiLayer) {
            StopGameOverCoroutine(uiLayer, uiLayer.tilemap);
            gameOverCoroutine = uiLayer.StartCoroutine(PresssTwoUpStartCoroutine(uiLayer));
            gameOverState = HudContinueEffect.ContinueState.SelectContinue;
        }

        /// <summary>
        /// Returns early while a select-player blink is already running, so repeated calls do not
        /// restart it. The compressed version sets the state without blinking.
        /// </summary>
        public void SetSelectPlayer(RomUIBehaviour uiLayer, bool compressedVersion) {
            if (gameOverCoroutine != null && gameOverState == HudContinueEffect.ContinueState.SelectPlayer) {
                return;
            }
            StopGameOverCoroutine(uiLayer, uiLayer.tilemap);
            gameOverState = HudContinueEffect.ContinueState.SelectPlayer;
            if (compressedVersion == false) {
                gameOverCoroutine = uiLayer.StartCoroutine(SelectPlayerCoroutine(uiLayer));
            }
        }

        /// <summary>
        /// Each cycle hides the text for 0.27 seconds and shows it for 0.8 seconds. With the
        /// default limit it runs until stopped, while 8 cycles take about 8.56 seconds plus any
        /// paused time. At the end it clears the row and marks no prompt as running.
        /// </summary>
        private System.Collections.IEnumerator ContinueOrGameOverCoroutine(RomUIBehaviour uiLayer, IntVector2Model rowPosition, string text, int limit = int.MaxValue) {
            for (int i = 0; i < limit; i++) {
                uiLayer.ClearRow(rowPosition.x, rowPosition.y, text.Length);
                yield return Wait(0.27f);
                uiLayer.DrawText(rowPosition.x, rowPosition.y, text);
                yield return Wait(0.8f);
            }

            uiLayer.ClearRow(rowPosition.x, rowPosition.y, text.Length);
            gameOverCoroutine = null;
        }

        /// <summary>
        /// Runs after the blink ends and reasserts the state that `StartGameOver` already set.
        /// </summary>
        private System.Collections.IEnumerator GameOverCoroutine(RomUIBehaviour uiLayer) {
            yield return ContinueOrGameOverCoroutine(uiLayer, new IntVector2Model(basePosition.x + 4, basePosition.y + 2), "GAME OVER", limit: 8);
            gameOverState = HudContinueEffect.ContinueState.GameOver;
        }

        private System.Collections.IEnumerator PresssTwoUpStartCoroutine(RomUIBehaviour uiLayer) {
            yield return ContinueOrGameOverCoroutine(uiLayer, new IntVector2Model(basePosition.x + 2, basePosition.y + 2), "PRESS 2UP START");
        }
        private System.Collections.IEnumerator SelectPlayerCoroutine(RomUIBehaviour uiLayer) {
            yield return ContinueOrGameOverCoroutine(uiLayer, new IntVector2Model(basePosition.x + 2, basePosition.y + 1), "SELECT PLAYER");
        }

        /// <summary>
        /// `WaitForSeconds` uses scaled time. Afterwards it also waits frame by frame for as long
        /// as the session is paused.
        /// </summary>
        private System.Collections.IEnumerator Wait(float time) {
            yield return new WaitForSeconds(time);
            while (GameSessionBehavior.Instance != null && GameSessionBehavior.Instance.IsGamePaused) {
                yield return null;
            }
        }

        /// <summary>
        /// With `includeOther` false, only rows y+2 and y+3 across 17 columns are blanked. With
        /// true, rows y to y+3 are blanked and the other id and drop timer are reset. Both icon
        /// sprites are removed in either case.
        /// </summary>
        public void Clear(HalfSizeTilemap tilemap, bool includeOther = true) {
            var fromHalf = includeOther ? 0 : 2;
            for (int i = 0; i < 17; i++) {
                for (int j = fromHalf; j < 4; j++) {
                    tilemap.SetTile(basePosition.x + i, basePosition.y + j, 0);
                    tilemap.SetFloatTile(basePosition.x + i + 0.5f, basePosition.y + j, 0);
                    tilemap.SetFloatTile(basePosition.x + i + 0.5f, basePosition.y + j + 0.5f, 0);
                    tilemap.SetFloatTile(basePosition.x + i, basePosition.y + j + 0.5f, 0);
                }
            }

            if (includeOther) {
                otherObjectId = -1;
                timeLeftToDropOther = -1;
            }

            iconSpriteRenderer.sprite = null;
            otherIconSpriteRenderer.sprite = null;
        }

        /// <summary>
        /// Toggles only the two icon renderers and leaves tiles as they are.
        /// </summary>
        internal void SetVisible(bool visible) {
            iconSpriteRenderer.enabled = visible;
            otherIconSpriteRenderer.enabled = visible;
        }

        /// <summary>
        /// Raises `otherMaximumHealth` to 104 when the new target exceeds it, including from the
        /// initial -1. For example, a maximum of -1 and a health of 80 gives a 13-tile bar.
        /// </summary>
        void OnCharacterInfo(in GameModel game, in CharacterModel character) {
            otherTargetHealth = character.health;

            if (otherMaximumHealth < otherTargetHealth) {
                otherMaximumHealth = 104;
            }
        }
    }
}
