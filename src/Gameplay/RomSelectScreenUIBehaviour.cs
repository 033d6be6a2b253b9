/*
 * Runs the character select screen for up to four slots. Each slot can join, move between the
 * character icons, cycle palettes and toggle ready, driven by per-player input binders, a touch
 * screen, or netplay callbacks. Choices live in the per-slot arrays selectedPlayers,
 * selectedPalettes and playersReady, where -1 marks an empty slot, and are mirrored into
 * GameSessionConfiguration and into the SubItemModel behind each preview sprite. Offline, the Set*
 * helpers apply a change at once through the On*Selected handlers; when connected they only send
 * an RPC through the select-screen network state, which OnEnable gives a reference to this screen.
 * When every occupied slot is ready, the host or the offline game saves the choices and fades into
 * GameScene, while Back fades to MainMenu.
 */
using Fusion;
using SimpleFileBrowser;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using Sor2NewEra.Music;
using Sor2NewEra.Netplay;
using Sor2NewEra.RomExtract;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// PlaySound uses the AudioSource that OnEnable fetches with GetComponent; the attribute makes
    /// Unity add one so that lookup finds it.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class RomSelectScreenUIBehaviour : RomUIBehaviour, IUIInputBinder
    {
        /// <summary>
        /// Used in two places: as the vertical swipe distance (world units times 100) that turns a
        /// released touch into a palette step, and in UpdateSelections as the number of fixed steps
        /// in each blink phase of the highlighted icons.
        /// </summary>
        const float touchScreenDeltaForPaletteSwap = 8f;
        /// <summary>
        /// A released touch that neither changed the character nor swiped only fires the action if
        /// it lasted less than this many seconds of real time.
        /// </summary>
        const float touchScreenTimeToConsiderATapInSeconds = 0.5f;
        /// <summary>
        /// Y of every character icon, in the same pixel units GetEntryPosition returns before the
        /// 0.01 scale into local space.
        /// </summary>
        const float EntriesPosY = 110;

        /// <summary>
        /// Holds the slot numbers and pings; it is cleared and redrawn every frame, so it never
        /// disturbs the names and prompts drawn on the main map.
        /// </summary>
        [SerializeField] RomUIBehaviour playersTextMap;
        [SerializeField] GameObject chatButton;

        /// <summary>
        /// One icon per playable entity, in GetPlayableEntities order; the index is what
        /// selectedPlayers stores and what Left, Right and touch wrap over.
        /// </summary>
        GameObject[] playerEntries;
        /// <summary>
        /// Per slot 0–3, the index of the chosen playable entity, or -1 while the slot is empty;
        /// most handlers test this value to tell whether a player has joined.
        /// </summary>
        int[] selectedPlayers;
        /// <summary>
        /// Per slot palette index, -1 until a palette is first applied; UpdatePlayerPalette does
        /// nothing while it is negative.
        /// </summary>
        int[] selectedPalettes;

        /// <summary>
        /// Round-trip times per slot, refreshed at most once a second; only values above zero are
        /// drawn.
        /// </summary>
        int[] playersPing;

        /// <summary>
        /// Per slot preview model: screen position stored shifted left by 16, facing, entity,
        /// palette line and animation frame; subItemViews renders each one.
        /// </summary>
        SubItemModel[] subItems;
        SubItemAutoView[] subItemViews;

        /// <summary>
        /// While a slot's flag is set, its Up, Down, Left and Right presses are ignored until it
        /// toggles back to not ready.
        /// </summary>
        bool[] playersReady;

        /// <summary>
        /// Blinking press-start coroutines per slot; a null entry means none is running, and the
        /// whole array stays null when hasNinpoKageBunshin skipped creating it.
        /// </summary>
        Coroutine[] inactivePlayersTextDisplayCoroutines;

        /// <summary>
        /// Started only in netplay; OnAllPlayersReady stops it so its long fade does not begin
        /// during the scene change.
        /// </summary>
        Coroutine musicFadeoutCoroutine;

        float lastPingUpdateTime;

        /// <summary>
        /// Yields the current netplay state only when it is a SelectScreenNetworkBehaviour, else
        /// null; callers use ?. so an RPC is skipped rather than failing.
        /// </summary>
        SelectScreenNetworkBehaviour Network {
            get {
                return NetplayBehaviour.Instance != null && NetplayBehaviour.Instance.CurrentState is SelectScreenNetworkBehaviour 
                    ? (SelectScreenNetworkBehaviour)NetplayBehaviour.Instance?.CurrentState
                    : null;
            }
        }

        AudioSource source;
        /// <summary>
        /// Both come from the original pack in Awake: every icon starts with unselectedPalette, and
        /// UpdateSelections swaps in selectedPalette to highlight chosen icons.
        /// </summary>
        Texture2D unselectedPalette;
        Texture2D selectedPalette;

        /// <summary>
        /// A single flag shared by all slots: once any directional press is handled it blocks every
        /// other one until Update clears it, so at most one directional change applies between two
        /// Updates.
        /// </summary>
        bool directionalInputPressed;

        /// <summary>
        /// touchInPorgress records that a touch was held on an earlier frame; touchChangedSelection
        /// records that the held touch moved the character, which suppresses the swipe and tap
        /// checks on release.
        /// </summary>
        bool touchInPorgress;
        bool touchChangedSelection;

        /// <summary>
        /// Expects a slot index inside the four-entry arrays allocated in OnEnable.
        /// </summary>
        public bool IsPlayersReady(int playerId) {
            return playersReady[playerId];
        }

        /// <summary>
        /// Returns the codeId of the entity GameSessionConfiguration reports for the slot, used as
        /// the key for palette counts; a null entity and any codeId above 3 both give 0.
        /// </summary>
        int GetSelectedEntityId(int playerId) {
            AEntityData selectedEntity = GameSessionConfiguration.GetSelectedEntity(playerId);
            int selectedCharacterId = selectedEntity == null ? 0 : selectedEntity.GetLogicData().codeId;
            if (selectedCharacterId > 3) {
                selectedCharacterId = 0;
            }
            return selectedCharacterId;
        }

        /// <summary>
        /// Runs before the first OnEnable, so both highlight palettes exist before any icon is
        /// built or highlighted.
        /// </summary>
        private void Awake() {
            unselectedPalette = ContentPacks.Original.GetPalette(30016);
            selectedPalette = ContentPacks.Original.GetPalette(30048);
        }

        void OnEnable() {
            // The UI binder receives shared UI input, and each slot gets its own binder that
            // forwards to the P1–P4 handlers; input is switched back on because OnBack and
            // OnAllPlayersReady switch it off.
            GlobalInput.Instance.BindUI(this);
            GlobalInput.Instance.Bind(0, new Player1Binder(this));
            GlobalInput.Instance.Bind(1, new Player2Binder(this));
            GlobalInput.Instance.Bind(2, new Player3Binder(this));
            GlobalInput.Instance.Bind(3, new Player4Binder(this));
            GlobalInput.IsActive = true;

            // The arrays are rebuilt on every enable, so re-entering the screen starts with every
            // slot empty and not ready.
            selectedPlayers = new int[] { -1, -1, -1, -1 };
            selectedPalettes = new int[] { -1, -1, -1, -1 };
            playersPing = new int[] { -1, -1, -1, -1 };
            subItems = new SubItemModel[Players.Count];
            subItemViews = new SubItemAutoView[Players.Count];
            playersReady = new bool[Players.Count];

            // Lets the select-screen network state reach this screen so it can call the public On*
            // handlers.
            if (NetplayBehaviour.Instance.IsConnected && Network != null) {
                Network.selectScreenUI = this;
            }

            bool isConnected = NetplayBehaviour.Instance.IsConnected;

            chatButton.SetActive(isConnected);

            // Needs subItems allocated above, and must run before the press-start prompts and
            // previews, which read the slot positions it sets.
            SetupSubItemViews();

            Texture2D hudTexture = (ContentPacks.Original.hudProvider as RomHudProvider).hudTexture;

            // Setup draws the names and header and allocates playerEntries;
            // InitializePlayerSelectEntries then replaces that array with the filled icons.
            Setup(transform, hudTexture);
            playersTextMap.Setup(playersTextMap.gameObject.transform, in hudTexture, -0.1f);

            InitializePlayerSelectEntries();

            source = GetComponent<AudioSource>();

            MusicBehaviour.Instance.PlayAsync(ContentPacks.Original.GetMusic("M22"), true, true);

            // In netplay the select music fades out on its own after a minute of waiting.
            if (NetplayBehaviour.Instance.IsConnected) {
                musicFadeoutCoroutine = StartCoroutine(FadeOutMusicAfterAWhileEnumerator());
            }

            FadeCanvasLocator.Canvas.FadeIn(null, 2f);

            // The local slot joins at once from the saved configuration; other slots wait for
            // Start, a touch, or the network.
            SetupPlayerFirstTime(NetplayBehaviour.Instance.LocalPlayerId);

            // Prompts appear only with hasNinpoKageBunshin off; with it on, the coroutine array
            // stays null and OnAction refuses new joins.
            if (!GameSessionConfiguration.data.hasNinpoKageBunshin) {
                SetupPressStartTextCoroutines();
            }
        }

        /// <summary>
        /// Reads the saved character and palette for the slot; for non-local slots
        /// SetupSubItemViews has already set playersId to -1, so they take the overload's defaults.
        /// </summary>
        void SetupPlayerFirstTime(int playerId) {
            int selectedPlayerId = GameSessionConfiguration.playersId[playerId];
            int selectedEntityId = GameSessionConfiguration.playersPaletteId[playerId];
            SetupPlayerFirstTime(playerId, selectedPlayerId, selectedEntityId);
        }

        /// <summary>
        /// Out-of-range saves fall back to character 1 and palette 0, e.g. a saved character 7 with
        /// four playable entities becomes 1, and a saved palette 5 with three palettes becomes 0.
        /// The character is set before the palette so the palette is clamped against the new
        /// character.
        /// </summary>
        void SetupPlayerFirstTime(int playerId, int selectedPlayer, int selectedPalette) {
            List<AEntityData> playableEntities = ContentPacks.GetPlayableEntities();
            if (selectedPlayer < 0 || selectedPlayer >= playableEntities.Count) {
                selectedPlayer = 1;
            }
            if (selectedPalette < 0 || selectedPalette >= RomContentPackSetup.GetNumOfPlayerPalettes(selectedPlayer)) {
                selectedPalette = 0;
            }
            // FreeMovement is set before the character so the view built in OnPlayerSelect uses
            // that mode.
            subItems[playerId].objectMode = (int)ObjectUpdatingMode.FreeMovement;
            SetSelectCharacter(playerId, playableEntities[selectedPlayer].GetLogicData().codeId, true);
            SetPlayerPalette(playerId, selectedPalette, true);
            SetPlayerControlsLayout(playerId);
        }

        /// <summary>
        /// One blinking prompt per slot, except the local player's slot, which has already joined.
        /// </summary>
        void SetupPressStartTextCoroutines() {
            inactivePlayersTextDisplayCoroutines = new Coroutine[4];
            for (int i = 0; i < 4; i++) {
                if (i != NetplayBehaviour.Instance.LocalPlayerId) {
                    inactivePlayersTextDisplayCoroutines[i] = StartCoroutine(DisplayPressStart(i));
                }
            }
        }

        /// <summary>
        /// Offline the first line reads PRESS 2P for slot 1; online it reads SHARE KEY, with the
        /// lobby code on the second line two rows down instead of one.
        /// </summary>
        string GetPressStartFirstLine(int playerId) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return "SHARE KEY";
            }
            return string.Format("PRESS {0}P", playerId + 1);
        }

        int GetPressStartSecondLineOffsetY() {
            return NetplayBehaviour.Instance.IsConnected ? -2 : -1;
        }

        string GetPressStartSecondLine() {
            if (NetplayBehaviour.Instance.IsConnected) {
                return "  " + NetplayBehaviour.Instance.LobbyCode;
            }
            return " START";
        }

        /// <summary>
        /// Blinks while the slot is empty: blank for 0.27 s, then text for 0.8 s. When a character
        /// is chosen the loop ends, clears every row and nulls its own entry so OnPlayerLeft can
        /// start it again. When stopped from outside with StopCoroutine it never reaches the end,
        /// so those callers clear the text and null the entry themselves.
        /// </summary>
        IEnumerator DisplayPressStart(int playerId) {
            IntVector2Model viewPosition = GetPressStartTextPosition(playerId);
            while (selectedPlayers[playerId] < 0) {
                ClearPressStartText(playerId);
                yield return new WaitForSeconds(0.27f);
                // In netplay the region is drawn three columns right and four rows below the first
                // line.
                DrawText(viewPosition.x, viewPosition.y, GetPressStartFirstLine(playerId));
                DrawText(viewPosition.x, viewPosition.y + GetPressStartSecondLineOffsetY(), GetPressStartSecondLine());
                if (NetplayBehaviour.Instance.IsConnected) {
                    DrawText(viewPosition.x + 3, viewPosition.y - 4, NetplayBehaviour.Instance.Region);
                }
                yield return new WaitForSeconds(0.8f);
            }
            ClearPressStartText(playerId, true);
            inactivePlayersTextDisplayCoroutines[playerId] = null;
        }

        /// <summary>
        /// Converts the preview position into a text cell: drop the 16-bit shift, divide by 8 for
        /// tiles, step 4 columns left, and flip y because text rows count from the other edge. Slot
        /// 0 at x 115 gives 115 / 8 = 14, minus 4 = column 10.
        /// </summary>
        IntVector2Model GetPressStartTextPosition(int playerId) {
            IntVector2Model screenViewPosition = subItems[playerId].screenPosition >> 16;
            screenViewPosition.x = -4 + screenViewPosition.x / 8;
            screenViewPosition.y = 24 + 8 - screenViewPosition.y / 8 + 1;
            return screenViewPosition;
        }
        /// <summary>
        /// Every row is 9 cells wide. An unforced clear in netplay erases only the first line, so
        /// the lobby code and region stay steady while SHARE KEY blinks; a forced clear also erases
        /// the rows one and two below, plus the region row when connected.
        /// </summary>
        void ClearPressStartText(int playerId, bool forceClear = false) {
            IntVector2Model screenViewPosition = GetPressStartTextPosition(playerId);
            ClearRow(screenViewPosition.x, screenViewPosition.y, 9);

            if (forceClear || !NetplayBehaviour.Instance.IsConnected) {
                ClearRow(screenViewPosition.x, screenViewPosition.y - 1, 9);
                ClearRow(screenViewPosition.x, screenViewPosition.y - 2, 9);
                if (NetplayBehaviour.Instance.IsConnected) {
                    ClearRow(screenViewPosition.x, screenViewPosition.y - 4, 9);
                }
            }
        }

        /// <summary>
        /// Even slots face right and stand left of centre, odd slots face left and stand right of
        /// it; slots 0 and 1 are pulled in to 70%. X works out to 115, 205, 30 and 290 for slots
        /// 0–3 (for slot 0: -65 times 0.7 truncates to -45, plus 160).
        /// </summary>
        void SetupSubItemViews() {
            for (int i = 0; i < Players.Count; i++) {
                subItemViews[i] = new SubItemAutoView();
                subItems[i].objectMode = 0;
                if (i != NetplayBehaviour.Instance.LocalPlayerId) {
                    // Only the local slot keeps its saved character; the others start empty.
                    GameSessionConfiguration.playersId[i] = -1;
                }

                bool isFacingRight = i % 2 == 0;
                subItems[i].IsFacingRight = isFacingRight;

                int deltaX = 65 * (1 + i / 2) * (isFacingRight ? -1 : 1);
                if (i < 2) {
                    deltaX = (int)(deltaX * 0.7);
                }
                deltaX += 160;
                // Positions are stored shifted left by 16, and every reader shifts right by 16;
                // the y constant carries the same shift.
                subItems[i].screenPosition = new IntVector2Model(deltaX << 16, 0xC5_0000);
            }
        }

        // Update is called once per frame
        void Update() {
            // Touch runs first so its changes show in this frame's views; the directional flag is
            // cleared after the views so input callbacks before the next Update each see a fresh
            // flag.
            HandleTouchScreen();

            for (int i = 0; i < subItemViews.Length; i++) {
                if (subItemViews[i] != null && selectedPlayers[i] >= 0) {
                    subItemViews[i].UpdateView(in subItems[i], int.MaxValue);
                }
            }

            directionalInputPressed = false;

            UpdateSelections();
            UpdateSelectionsText();
        }

        private void UpdateSelectionsText() {
            // Pings are polled at most once a second rather than every frame.
            if (NetplayBehaviour.Instance.IsConnected && Time.time - lastPingUpdateTime > 1f) {
                for (int i = 0; i < selectedPlayers.Length; i++) {
                    playersPing[i] = NetplayBehaviour.Instance.GetPlayerRtt(i);
                }
                lastPingUpdateTime = Time.time;
            }
            playersTextMap.Clear();
            for (int i = 0; i < selectedPlayers.Length; i++) {
                int select = selectedPlayers[i];
                if (select == -1) continue;

                // The slot number goes in a 2x2 pattern around the icon: odd slots 7 columns
                // right, slots 2 and 3 6 rows down. Slot 3 on entry 1: (96, 110) / 8 = (12,
                // 13.75), giving (19, 19.75), drawn at (19, 19).
                Vector2 entryPosition = GetEntryPosition(select) / 8;
                entryPosition.x += i % 2 == 1 ? 7 : 0;
                entryPosition.y += i / 2 == 1 ? 6 : 0;
                playersTextMap.DrawBigText((int)entryPosition.x, (int)entryPosition.y, (i + 1).ToString());

                if (NetplayBehaviour.Instance.IsConnected) {
                    IntVector2Model screenViewPosition = subItems[i].screenPosition >> 16;
                    screenViewPosition.x /= 8;
                    // Same conversion as OnPlayerSelect; the ping goes two columns left and two
                    // rows below the name.
                    screenViewPosition.y = 28 - screenViewPosition.y / 8;
                    int ping = playersPing[i];
                    if (ping > 0) {
                        playersTextMap.DrawText(screenViewPosition.x - 2, screenViewPosition.y - 2, "Ping " + ping);
                    }

                }
            }
        }

        void UpdateSelections() {
            // Counts fixed steps in blocks of 8 and alternates on and off. With a 0.02 s step at
            // fixedTime 1.0: 1.0 / 0.02 = 50, divided by 8 is 6, which is even, so highlights
            // show.
            int step = (int)(Time.fixedTime / Time.fixedDeltaTime / touchScreenDeltaForPaletteSwap);
            bool shouldDisplay = step % 2 == 0;
            // An icon stays lit in both phases only when every slot on it is ready: in the off
            // phase a ready slot lights it and the loop goes on, but any not-ready slot on the
            // same icon sets usedOne back to false and it reverts to the unselected palette. An
            // icon with nobody on it is always unselected.
            for (int i = 0; i < playerEntries.Length; i++) {
                bool usedOne = false;
                for (int j = 0; j < selectedPlayers.Length; j++) {
                    if (selectedPlayers[j] == i) {
                        bool isReady = playersReady[j];
                        if (shouldDisplay || isReady) {
                            RomTileMapsObjectProvider.SetPalette(playerEntries[i], selectedPalette);
                            usedOne = true;
                        }
                        if (shouldDisplay) {
                            break;
                        }
                        if (!isReady) {
                            usedOne = false;
                            break;
                        }
                    }
                }
                if (!usedOne) {
                    RomTileMapsObjectProvider.SetPalette(playerEntries[i], unselectedPalette);
                }
            }
        }

        /// <summary>
        /// Advances each chosen slot's frame counter and wraps it at the length of the entity's
        /// first animation; with a duration of 10 it counts 0 to 9, then back to 0.
        /// </summary>
        void FixedUpdate() {
            for (int i = 0; i < subItems.Length; i++) {
                AEntityData data = GameSessionConfiguration.GetSelectedEntity(i);
                if (data != null) {
                    int animationDuration = data.GetLogicData().animationsLogic[0].duration;
                    if (++subItems[i].currentAnimationFrameProgress >= animationDuration) {
                        subItems[i].currentAnimationFrameProgress = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the choice to GameSessionConfiguration and to the slot's preview model; index is
        /// stored both as playersId and as entityType, with the original pack's hash for both.
        /// </summary>
        void OnPlayerSelect(int playerId, int index) {
            GameSessionConfiguration.playersPackHash[playerId] = ContentPacks.OriginalPackHash;
            
            GameSessionConfiguration.playersId[playerId] = index;

            // Runs before the model changes; it reads the character through
            // GameSessionConfiguration, which was just updated, and clamps the palette to that
            // character.
            UpdatePlayerPalette(playerId);

            ref SubItemModel subItemModel = ref subItems[playerId];
            subItemModel.pack = ContentPacks.OriginalPackHash;
            subItemModel.entityType = index;
            subItemModel.currentAnimationFrameProgress = 0;

            // tricks the view to change instantly
            SubItemAutoView subItemView = subItemViews[playerId];
            IntVector2Model screenViewPosition = subItems[playerId].screenPosition >> 16;
            screenViewPosition.x /= 8;
            screenViewPosition.y = 28 - screenViewPosition.y / 8;
            // Five blank big characters erase the previous name before the new one is drawn in the
            // same spot.
            DrawBigText(screenViewPosition.x - 3, screenViewPosition.y - 4, "     ");
            DrawBigText(screenViewPosition.x - 3, screenViewPosition.y - 4, subItemModel.Name);
            // A view created by this call is parented under the screen so it moves and is
            // destroyed with it.
            if (subItemView.TryInstantiating(in subItems[playerId])) {
                subItemView.ViewObject.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// Clamps the slot's palette to the last one the character has: with 3 palettes, a
        /// selection of 5 becomes 2 and is stored back. Then it writes the config, rewrites the
        /// slot's palette line and points the preview at it.
        /// </summary>
        void UpdatePlayerPalette(int playerId) {
            int selectedPalette = selectedPalettes[playerId];
            if (selectedPalette < 0) {
                return;
            }
            int numPalettes = RomContentPackSetup.GetNumOfPlayerPalettes(GetSelectedEntityId(playerId)) - 1;
            if (selectedPalette > numPalettes) {
                selectedPalettes[playerId] = selectedPalette = numPalettes;
            }
            GameSessionConfiguration.playersPaletteId[playerId] = selectedPalette;
            RomContentPackSetup.UpdatePlayerPaletteLine(playerId, GetSelectedEntityId(playerId), selectedPalette);
            subItems[playerId].paletteLine = (int)PaletteLines.GetPaletteLineForPlayerId(playerId);
        }

        /// <summary>
        /// Creates one icon object per playable entity under this transform, each using the
        /// unselected palette and placed by GetEntryPosition.
        /// </summary>
        void InitializePlayerSelectEntries() {
            List<AEntityData> playableEntities = ContentPacks.GetPlayableEntities();
            playerEntries = new GameObject[playableEntities.Count];
            Texture2D paletteTexture = ContentPacks.Original.GetPalette(30016);
            for (int i = 0; i < playableEntities.Count; i++) {
                AEntityData entity = playableEntities[i];
                var playerEntryGameObject = new GameObject(entity.Name + " Entry");
                playerEntryGameObject.transform.SetParent(transform);
                entity.GetLargeIconSprite().Setup(playerEntryGameObject, paletteTexture);
                // Entry pixels times 0.01 give local units, e.g. entry 1 at (96, 110) sits at
                // (0.96, 1.1); HandleTouchScreen multiplies by 100 to go back.
                playerEntryGameObject.transform.localPosition = GetEntryPosition(i) * 0.01f;
                playerEntries[i] = playerEntryGameObject;
            }
        }

        /// <summary>
        /// Icons sit 64 pixels apart starting at 32: entry 0 at x 32, entry 1 at 96, entry 2 at
        /// 160.
        /// </summary>
        Vector2 GetEntryPosition(int i) {
            return new Vector3(8 * (4 + 8 * i), EntriesPosY);
        }

        /// <summary>
        /// Inverse of GetEntryPosition, clamped to valid entries: x 100 gives 12 - 4 = 8, divided
        /// by 8 = 1; x 20 gives 2 - 4 = -2, divided by 8 truncates to 0.
        /// </summary>
        int GetCharacterIdFromPosition(float posX) {
            return Mathf.Clamp(((int)(posX / 8) - 4) / 8, 0, playerEntries.Length - 1);
        }

        public void Setup(Transform root, Texture2D hudTexture) {
            Setup(root, hudTexture, 0f);
            List<AEntityData> entities = ContentPacks.GetPlayableEntities();
            playerEntries = new GameObject[entities.Count];
            for (int i = 0; i < entities.Count; i++) {
                AEntityData entity = entities[i];
                // Shorter names get a larger nudge: 4 letters round 8/4 to 2, 8 letters give 1, 17
                // letters give 0.
                int offsetX = Mathf.RoundToInt(8f / entity.Name.Length);
                DrawText(4 + 8 * i + offsetX, 22f, entity.Name);
            }
            if (NetplayBehaviour.Instance.IsConnected) {
                // Builds one summary line of mode, difficulty, friendly fire and control style.
                // Classic always shows F. Fire; the lag note appears only in Classic, and " -
                // Classic" only outside it when smooth controls are off. Difficulty 5 reads entry
                // 5 / 2 = 2.
                string gameModeText = GameSessionConfiguration.gameMode == GameMode.Custom ? "Custom" : RomOptionsUIBehaviour.GameModesDescriptions[(int)GameSessionConfiguration.gameMode];
                string difficultyText = " - " + RomGuide.DifficultiesText[GameSessionConfiguration.difficulty / 2];
                string emulateClassicText;
                if (GameSessionConfiguration.gameMode == GameMode.Classic) {
                    emulateClassicText = GameSessionConfiguration.EmulateClassicLag ? " - with Lag" : "";
                } else {
                    emulateClassicText = GameSessionConfiguration.UseSmoothControls ? "" : " - Classic";
                }
                string friendlyFireText = GameSessionConfiguration.gameMode == GameMode.Classic || GameSessionConfiguration.hasFriendlyDamage ? " - F. Fire" : "";
                gameModeText = gameModeText + difficultyText + friendlyFireText + emulateClassicText;
                // Centres the line on column 20: a 30-character line starts at column 5.
                int offsetX = 20 - gameModeText.Length / 2;
                DrawText(offsetX, 25, gameModeText);
            } else {
                DrawBigText(8, 24, "SELECT PLAYER");
            }
        }

        /// <summary>
        /// P1 input always drives the local slot (0 offline); P2–P4 input is dropped when
        /// connected, since remote slots change only through the network.
        /// </summary>
        public void OnP1UpPressed(bool pressed, InputControl control) {
            OnUpPressed(NetplayBehaviour.Instance.LocalPlayerId, pressed);
        }

        public void OnP2UpPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnUpPressed(1, pressed);
        }

        public void OnP3UpPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnUpPressed(2, pressed);
        }

        public void OnP4UpPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnUpPressed(3, pressed);
        }


        /// <summary>
        /// Ignored for an empty or ready slot, a release, or after any directional press this
        /// frame. Up steps back and wraps: at palette 0 with 4 palettes it moves to 3.
        /// </summary>
        private void OnUpPressed(int playerId, bool pressed) {
            if (directionalInputPressed || !pressed || selectedPlayers[playerId] < 0 || playersReady[playerId])
                return;

            int palette = selectedPalettes[playerId] - 1;
            if (palette < 0) {
                palette = RomContentPackSetup.GetNumOfPlayerPalettes(GetSelectedEntityId(playerId)) - 1;
            }
            SetPlayerPalette(playerId, palette);

            directionalInputPressed = true;
        }


        /// <summary>
        /// Offline the change applies at once; connected it only sends the chosen palette over the
        /// network and leaves the local arrays unchanged here.
        /// </summary>
        private void SetPlayerPalette(int playerId, int paletteIndex, bool ignoreSound = false) {
            if (NetplayBehaviour.Instance.IsConnected) {
                Network?.RPC_PlayerPaletteSelection(paletteIndex);
            }
            else {
                OnPlayerPaletteSelected(playerId, paletteIndex, ignoreSound);
            }

        }

        /// <summary>
        /// Does nothing offline; connected, it sends player 0's control-layout setting for this
        /// slot.
        /// </summary>
        void SetPlayerControlsLayout(int playerId) {
            if (NetplayBehaviour.Instance.IsConnected) {
                Network?.RPC_PlayerControlsLayoutSelection(playerId, GameSessionConfiguration.UseAdvancedControls(0));
            }
        }

        public void OnP1DownPressed(bool pressed, InputControl control) {
            OnDownPressed(NetplayBehaviour.Instance.LocalPlayerId, pressed);
        }

        public void OnP2DownPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnDownPressed(1, pressed);
        }

        public void OnP3DownPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnDownPressed(2, pressed);
        }

        public void OnP4DownPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnDownPressed(3, pressed);
        }

        /// <summary>
        /// Down steps forward and wraps: at palette 3 with 4 palettes it moves to 0.
        /// </summary>
        private void OnDownPressed(int playerId, bool pressed) {
            if (directionalInputPressed || !pressed || selectedPlayers[playerId] < 0 || playersReady[playerId])
                return;

            int palette = selectedPalettes[playerId] + 1;
            int selectedCharacterId = GetSelectedEntityId(playerId);
            if (palette >= RomContentPackSetup.GetNumOfPlayerPalettes(selectedCharacterId)) {
                palette = 0;
            }
            SetPlayerPalette(playerId, palette);

            directionalInputPressed = true;
        }

        /// <summary>
        /// PlayOneShot at the configured sound volume; skipped while no AudioSource has been
        /// fetched.
        /// </summary>
        void PlaySound(string soundName = "SE23") {
            if (source != null) {
                source.PlayOneShot(ContentPacks.Original.GetSound(soundName), GameSessionConfiguration.soundsVolume);
            }
        }

        public void OnP1LeftPressed(bool pressed, InputControl control) {
            OnLeftPressed(NetplayBehaviour.Instance.LocalPlayerId, pressed);
        }

        public void OnP2LeftPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnLeftPressed(1, pressed);
        }

        public void OnP3LeftPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnLeftPressed(2, pressed);
        }

        public void OnP4LeftPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnLeftPressed(3, pressed);
        }

        /// <summary>
        /// Left steps back through the icons and wraps from the first to the last.
        /// </summary>
        private void OnLeftPressed(int playerId, bool pressed) {
            if (directionalInputPressed || !pressed || playersReady[playerId] || selectedPlayers[playerId] < 0)
                return;
            
            int selectedCharacter = selectedPlayers[playerId] - 1;
            if (selectedCharacter < 0) {
                selectedCharacter = playerEntries.Length - 1;
            }
            SetSelectCharacter(playerId, selectedCharacter);

            directionalInputPressed = true;
        }

        /// <summary>
        /// Offline it applies at once; connected it only sends the character index through the
        /// network state.
        /// </summary>
        void SetSelectCharacter(int playerId, int characterId, bool ignoreSound = false) {
            if (NetplayBehaviour.Instance.IsConnected) {
                Network?.RPC_PlayerCharacterSelection(characterId);
            }
            else {
                OnPlayerCharacterSelected(playerId, characterId, ignoreSound);
            }
        }

        /// <summary>
        /// Choosing the current character is a no-op. The first character a slot gets in netplay
        /// marks a remote join: it sets free movement, stops and clears that slot's prompt, and
        /// plays the character's jump-attack sound instead of the default.
        /// </summary>
        public void OnPlayerCharacterSelected(int playerId, int characterId, bool ignoreSound = false) {
            bool ignorePalette = NetplayBehaviour.Instance.IsConnected && selectedPlayers[playerId] == -1;
            if (selectedPlayers[playerId] == characterId) {
                return;
            }
            if (ignorePalette) {
                subItems[playerId].objectMode = (int)ObjectUpdatingMode.FreeMovement;
                if (inactivePlayersTextDisplayCoroutines != null && inactivePlayersTextDisplayCoroutines[playerId] != null) {
                    StopCoroutine(inactivePlayersTextDisplayCoroutines[playerId]);
                    inactivePlayersTextDisplayCoroutines[playerId] = null;
                }
                ClearPressStartText(playerId, true);
            }

            // characterId is an index into the playable list, so OnPlayerSelect is given that
            // entity's codeId.
            selectedPlayers[playerId] = characterId;
            List<AEntityData> playableEntities = ContentPacks.GetPlayableEntities();
            OnPlayerSelect(playerId, playableEntities[characterId].GetLogicData().codeId);

            if (!ignoreSound) {
                string soundId = ignorePalette ? JumpMoveController.GetJumpAttackSound(characterId) : "SE23";
                PlaySound(soundId);
            }

        }

        /// <summary>
        /// The first palette a slot receives in netplay is silent, like the join itself; repeating
        /// the current palette changes nothing.
        /// </summary>
        public void OnPlayerPaletteSelected(int playerId, int paletteIndex, bool ignoreSound = false) {
            ignoreSound |= NetplayBehaviour.Instance.IsConnected && selectedPalettes[playerId] == -1;
            if (selectedPalettes[playerId] == paletteIndex) {
                return;
            }
            selectedPalettes[playerId] = paletteIndex;

            UpdatePlayerPalette(playerId);

            if (!ignoreSound) {
                PlaySound();
            }
        }

        public void OnP1RightPressed(bool pressed, InputControl control) {
            OnRightPressed(NetplayBehaviour.Instance.LocalPlayerId, pressed);
        }

        public void OnP2RightPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnRightPressed(1, pressed);
        }

        public void OnP3RightPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnRightPressed(2, pressed);
        }

        public void OnP4RightPressed(bool pressed, InputControl control) {
            if (NetplayBehaviour.Instance.IsConnected) {
                return;
            }
            OnRightPressed(3, pressed);
        }


        /// <summary>
        /// Right steps forward and wraps from the last icon to the first; it sends or applies the
        /// change directly, with the default sound.
        /// </summary>
        private void OnRightPressed(int playerId, bool pressed) {
            if (directionalInputPressed || !pressed || playersReady[playerId] || selectedPlayers[playerId] < 0)
                return;

            int selectedCharacter = selectedPlayers[playerId] + 1;
            if (selectedCharacter >= playerEntries.Length) {
                selectedCharacter = 0;
            }
            
            if (NetplayBehaviour.Instance.IsConnected) {
                Network?.RPC_PlayerCharacterSelection(selectedCharacter);
            }
            else {
                OnPlayerCharacterSelected(playerId, selectedCharacter);
            }

            directionalInputPressed = true;
        }

        /// <summary>
        /// The four handlers pass raw slot numbers; when connected, OnAction turns 0 into the local
        /// slot and drops the rest.
        /// </summary>
        public void OnP1Action(bool pressed, InputControl control) {
            OnAction(0, pressed);
        }

        public void OnP2Action(bool pressed, InputControl control) {
            OnAction(1, pressed);
        }

        public void OnP3Action(bool pressed, InputControl control) {
            OnAction(2, pressed);
        }

        public void OnP4Action(bool pressed, InputControl control) {
            OnAction(3, pressed);
        }

        /// <summary>
        /// Returns whether the press did something. An empty slot joins, offline only and only with
        /// hasNinpoKageBunshin off; an occupied slot toggles ready, through the network when
        /// connected.
        /// </summary>
        private bool OnAction(int playerId, bool pressed) {
            if (!pressed) {
                return false;
            }
            if (NetplayBehaviour.Instance.IsConnected) {
                if (playerId == 0) {
                    playerId = NetplayBehaviour.Instance.LocalPlayerId;
                }
                else {
                    return false;
                }
            }
            if (selectedPlayers[playerId] < 0) {
                if (NetplayBehaviour.Instance.IsConnected) {
                    return false;
                }
                if (GameSessionConfiguration.data.hasNinpoKageBunshin) {
                    return false;
                }
                List<AEntityData> playableEntities = ContentPacks.GetPlayableEntities();
                SetupPlayerFirstTime(playerId);
                // If the slot still has no saved character, it starts from player 0's choice and
                // steps forward until it finds one no slot holds: with 4 entities, player 0 on 2
                // and player 1 on 3, it tries 3, then lands on 0.
                int selectedCharacter = GameSessionConfiguration.playersId[playerId];
                if (selectedCharacter == -1) {
                    selectedCharacter = selectedPlayers[0];
                    while (selectedPlayers.Contains(selectedCharacter)) {
                        selectedCharacter = (selectedCharacter + 1) % playableEntities.Count;
                    }
                }
                selectedPlayers[playerId] = selectedCharacter;

                // Reached only with hasNinpoKageBunshin off, the same condition under which
                // OnEnable built this array.
                if (inactivePlayersTextDisplayCoroutines[playerId] != null) {
                    StopCoroutine(inactivePlayersTextDisplayCoroutines[playerId]);
                    inactivePlayersTextDisplayCoroutines[playerId] = null;
                }
                ClearPressStartText(playerId, true);
                OnPlayerSelect(playerId, selectedCharacter);
                return true;
            }
            else {
                bool isReady = !playersReady[playerId];
                if (NetplayBehaviour.Instance.IsConnected) {
                    Network?.RPC_PlayerSetReady(isReady);
                }
                else {
                    OnPlayerSetReady(playerId, isReady);
                }
                return true;
            }
        }

        /// <summary>
        /// Stores the flag, then only the host or offline game checks whether everyone is ready;
        /// clients stop after recording it.
        /// </summary>
        public void OnPlayerSetReady(int playerId, bool isReady, bool ignoreSound = false) {
            playersReady[playerId] = isReady;
            
            if (!ignoreSound) {
                PlaySound(isReady ? "SE24" : "SE25");
            }

            if (NetplayBehaviour.Instance.IsConnected && !NetplayBehaviour.Instance.IsHost) {
                return;
            }
            bool allReady = true;
            int numOfReadyPlayers = 0;
            // Only occupied slots count, and the loop stops at the first one not ready.
            for (int i = 0; allReady && i < playersReady.Length; i++) {
                if (selectedPlayers[i] >= 0) {
                    allReady &= playersReady[i];
                    ++numOfReadyPlayers;
                }
            }
            if (allReady) {
                if (NetplayBehaviour.Instance.IsConnected) {
                    // Netplay needs at least two ready players; it sends the serialized session
                    // configuration to everyone. Offline, a single ready player is enough.
                    if (numOfReadyPlayers > 1) {
                        MemoryStream stream = new MemoryStream();
                        // Writes the configuration into memory, and the RPC carries those bytes.
                        GameSessionConfiguration.Write(new BinaryWriter(stream), false, true, true);
                        Network?.RPC_AllPlayersReady(stream.ToArray());
                    }
                } else {
                    SaveSelectedPlayers();
                    OnAllPlayersReady();
                }
            }
        }


        /// <summary>
        /// Switches input off, stops the netplay music timer, then fades music over 1 s and the
        /// screen over 1.75 s. Only after the fade does the host spawn the game network state,
        /// before GameScene loads.
        /// </summary>
        public void OnAllPlayersReady() {
            GlobalInput.IsActive = false;
            if (musicFadeoutCoroutine != null) {
                StopCoroutine(musicFadeoutCoroutine);
                musicFadeoutCoroutine = null;
            }
            MusicBehaviour.Instance.FadeOut(1f);
            FadeCanvasLocator.Canvas.FadeOut(() => {
                if (NetplayBehaviour.Instance.IsConnected && NetplayBehaviour.Instance.IsHost) {
                    NetplayBehaviour.Instance.SpawnGameNetworkState();
                }
                SceneManager.LoadScene("GameScene");
            },1.75f);
        }

        /// <summary>
        /// Copies only occupied slots into the configuration; empty slots keep their stored values.
        /// It then writes to PlayerPrefs unless asked not to.
        /// </summary>
        void SaveSelectedPlayers(bool saveToPlayerPrefs = true) {
            for (int i = 0; i < selectedPlayers.Length; i++) {
                if (selectedPlayers[i] >= 0) {
                    GameSessionConfiguration.playersId[i] = selectedPlayers[i];
                    GameSessionConfiguration.playersPaletteId[i] = selectedPalettes[i];
                }
            }
            if (saveToPlayerPrefs) {
                GameSessionConfiguration.SaveToPlayerPrefs();
            }
        }

        internal void OnPlayerLeft(int playerId) {
            // Plays the leave sound, then empties the slot in both the local arrays and
            // GameSessionConfiguration.
            PlaySound("SE46");

            // Every slot record is reset to -1 (and not ready) so the slot reads as empty
            // everywhere, and the next player to take it joins afresh.
            selectedPlayers[playerId] = -1;
            selectedPalettes[playerId] = -1;
            playersReady[playerId] = false;
            GameSessionConfiguration.playersPackHash[playerId] = -1;
            GameSessionConfiguration.playersId[playerId] = -1;
            GameSessionConfiguration.playersPaletteId[playerId] = -1;

            ref SubItemModel subItemModel = ref subItems[playerId];
            subItemModel.pack = -1;
            subItemModel.entityType = -1;

            SubItemAutoView subItemView = subItemViews[playerId];
            IntVector2Model screenViewPosition = subItems[playerId].screenPosition >> 16;
            screenViewPosition.x /= 8;
            screenViewPosition.y = 28 - screenViewPosition.y / 8;
            // Erases the name and refreshes the view with the emptied model; after this Update no
            // longer refreshes the slot, since its selection is -1.
            DrawBigText(screenViewPosition.x - 3, screenViewPosition.y - 4, "     ");
            subItemView.UpdateView(in subItemModel, int.MaxValue);

            // The prompt restarts only if its coroutine is not already running, and only where
            // prompts are shown at all.
            if (inactivePlayersTextDisplayCoroutines != null && inactivePlayersTextDisplayCoroutines[playerId] == null) {
                inactivePlayersTextDisplayCoroutines[playerId] = StartCoroutine(DisplayPressStart(playerId));
            }
        }

        /// <summary>
        /// Enters OnBack as a second pass: no sound, no disconnect, and the selections are saved.
        /// </summary>
        public void ReturnToMainMenu() {
            OnBack(true, false);
        }

        public void OnBack(bool pressed, InputControl _) {
            OnBack(pressed);
        }

        /// <summary>
        /// Runs once: the IsActive check makes repeats, or a Back after all players are ready, do
        /// nothing. A first pass while connected disconnects instead of saving; every other case
        /// saves. Music fades over 1 s and the screen over 1.75 s, then the chat closes and
        /// MainMenu loads.
        /// </summary>
        public void OnBack(bool pressed, bool secondPassage = false) {
            if (!pressed || !GlobalInput.IsActive)
                return;

            GlobalInput.IsActive = false;

            if (!secondPassage) {
                PlaySound("SE25");
            }
            if (!secondPassage && NetplayBehaviour.Instance.IsConnected) {
                NetplayBehaviour.Instance.Disconnect();
            } else {
                SaveSelectedPlayers();
            }
            MusicBehaviour.Instance.FadeOut(1f);

            FadeCanvasLocator.Canvas.FadeOut(() => {
                ChatMonoBehaviour.Instance.CloseChat(true);
                SceneManager.LoadScene("MainMenu");
            }, 1.75f);
        }

        /// <summary>
        /// Waits 60 s of real time, so pausing the game clock does not delay it, then starts a 60 s
        /// music fade.
        /// </summary>
        private IEnumerator FadeOutMusicAfterAWhileEnumerator() {
            yield return new WaitForSecondsRealtime(60f);
            MusicBehaviour.Instance.FadeOut(60f);
        }

        /// <summary>
        /// The shared UI input does nothing here; per-slot binders carry navigation and actions,
        /// and only chat is handled at this level.
        /// </summary>
        public void OnUp(bool pressed, InputControl control) {
        }

        public void OnDown(bool pressed, InputControl control) {
        }

        public void OnLeft(bool pressed, InputControl control) {

        }

        public void OnRight(bool pressed, InputControl control) {

        }

        public void OnA(bool pressed, InputControl control) {
        }

        public void OnB(bool pressed, InputControl control) {
        }

        public void OnC(bool pressed, InputControl control) {
        }

        public void OnX(bool pressed, InputControl control) {
        }

        public void OnY(bool pressed, InputControl control) {
        }

        public void OnZ(bool pressed, InputControl control) {
        }

        public void OnStart(bool pressed, InputControl control) {
        }

        public void OnSaveStatePressed(bool pressed, InputControl _) {
        }

        public void OnLoadStatePressed(bool pressed, InputControl _) {
        }

        public void OnTurboPressed(bool pressed, InputControl _) {
        }

        /// <summary>
        /// Both the on-screen chat button and the chat input open the chat input, if a chat
        /// instance exists.
        /// </summary>
        public void OnChatButtonPressed() {
            ChatMonoBehaviour.Instance?.OpenChatInput();
        }

        public void OnChatPressed(bool pressed, InputControl control) {
            ChatMonoBehaviour.Instance?.OpenChatInput();
        }

        /// <summary>
        /// Touch drives a single slot: the local one when connected, otherwise the slot GlobalInput
        /// assigns to the touch screen; nothing happens without a touch screen or a slot.
        /// </summary>
        private void HandleTouchScreen() {
            int playerId = NetplayBehaviour.Instance.IsConnected ? NetplayBehaviour.Instance.LocalPlayerId : GlobalInput.Instance.GetTouchScreenPlayerId();
            // When connected, OnAction expects 0 to mean the local slot, so 0 is passed instead of
            // the real slot number.
            int localPlayer = NetplayBehaviour.Instance.IsConnected ? 0 : playerId;
            if (playerId < 0 || Touchscreen.current == null) {
                return;
            }
            TouchControl touches = Touchscreen.current.primaryTouch;
            if (touches.isInProgress) {
                // eventually press start
                if (selectedPlayers[playerId] == -1 && !OnAction(localPlayer, true)) {
                    return;
                }
                Vector2 touchPosition = new Vector2(touches.position.x.ReadValue(), touches.position.y.ReadValue());
                // Multiplying by 100 turns world units back into the pixel units used by
                // GetEntryPosition.
                touchPosition = Camera.main.ScreenToWorldPoint(touchPosition) * 100;
                // Box for ready text:
                if (touchPosition.x < 10 && touchPosition.y > 145) {
                    return;
                }
                // Dragging over another icon changes the character at once, first clearing ready
                // without a sound; the rest of that touch then skips the swipe and tap checks.
                int selectId = GetCharacterIdFromPosition(touchPosition.x);
                if (selectedPlayers[playerId] != selectId) {
                    if (IsPlayersReady(playerId)) {
                        OnPlayerSetReady(playerId, false, true);
                    }
                    SetSelectCharacter(playerId, selectId);
                    touchChangedSelection = true;
                }
                touchInPorgress = true;
            } else {
                if (touchInPorgress) {
                    if (!touchChangedSelection) {
                        // Swipe distance runs from where the touch began to where it is on
                        // release, in the same units times 100.
                        Vector2 touchPosition = new Vector2(touches.startPosition.x.ReadValue(), touches.startPosition.y.ReadValue());
                        Vector2 clickCoordinates = Camera.main.ScreenToWorldPoint(touchPosition);
                        touchPosition = new Vector2(touches.position.x.ReadValue(), touches.position.y.ReadValue());
                        // diff in y
                        float deltaY = Camera.main.ScreenToWorldPoint(touchPosition).y - clickCoordinates.y;
                        
                        deltaY *= 100;
                        // More than 8 units upward steps the palette back (Up), downward steps it
                        // forward (Down); a shorter touch under 0.5 s counts as a tap and fires
                        // the action, which toggles ready.
                        if (Mathf.Abs(deltaY) > RomSelectScreenUIBehaviour.touchScreenDeltaForPaletteSwap) {
                            if (deltaY > 0) {
                                OnUpPressed(playerId, true);
                            } else {
                                OnDownPressed(playerId, true);
                            }
                        } else if (Time.realtimeSinceStartup - touches.startTime.ReadValue() < touchScreenTimeToConsiderATapInSeconds) {
                            OnAction(localPlayer, true);
                        }
                    }

                    // Reset on release so the next touch starts fresh.
                    touchInPorgress = false;
                    touchChangedSelection = false;
                }
            }
        }

        /// <summary>
        /// Maps slot 0's input: every face button and Start fire the action, directions go to the
        /// P1 handlers, and Back goes to the shared OnBack.
        /// </summary>
        class Player1Binder : IInputBinder {

            private RomSelectScreenUIBehaviour main;

            public Player1Binder(RomSelectScreenUIBehaviour main) => this.main = main;

            public void OnA(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

            public void OnBack(bool pressed, InputControl control) {
                main.OnBack(pressed, control);
            }

            public void OnB(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

            public void OnC(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

            public void OnDown(bool pressed, InputControl control) {
                main.OnP1DownPressed(pressed, control);
            }

            public void OnLeft(bool pressed, InputControl control) {
                main.OnP1LeftPressed(pressed, control);
            }

            public void OnRight(bool pressed, InputControl control) {
                main.OnP1RightPressed(pressed, control);
            }

            public void OnStart(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

            public void OnUp(bool pressed, InputControl control) {
                main.OnP1UpPressed(pressed, control);
            }

            public void OnX(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

            public void OnY(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

            public void OnZ(bool pressed, InputControl control) {
                main.OnP1Action(pressed, control);
            }

        }

        /// <summary>
        /// Same mapping for slot 1; its directions are dropped while connected.
        /// </summary>
        class Player2Binder : IInputBinder {

            private RomSelectScreenUIBehaviour main;

            public Player2Binder(RomSelectScreenUIBehaviour main) => this.main = main;

            public void OnA(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

            public void OnBack(bool pressed, InputControl control) {
                main.OnBack(pressed, control);
            }

            public void OnB(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

            public void OnC(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

            public void OnDown(bool pressed, InputControl control) {
                main.OnP2DownPressed(pressed, control);
            }

            public void OnLeft(bool pressed, InputControl control) {
                main.OnP2LeftPressed(pressed, control);
            }

            public void OnRight(bool pressed, InputControl control) {
                main.OnP2RightPressed(pressed, control);
            }

            public void OnStart(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

            public void OnUp(bool pressed, InputControl control) {
                main.OnP2UpPressed(pressed, control);
            }

            public void OnX(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

            public void OnY(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

            public void OnZ(bool pressed, InputControl control) {
                main.OnP2Action(pressed, control);
            }

        }

        /// <summary>
        /// Same mapping for slot 2; its directions are dropped while connected.
        /// </summary>
        class Player3Binder : IInputBinder {

            private RomSelectScreenUIBehaviour main;

            public Player3Binder(RomSelectScreenUIBehaviour main) => this.main = main;

            public void OnA(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

            public void OnBack(bool pressed, InputControl control) {
                main.OnBack(pressed, control);
            }

            public void OnB(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

            public void OnC(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

            public void OnDown(bool pressed, InputControl control) {
                main.OnP3DownPressed(pressed, control);
            }

            public void OnLeft(bool pressed, InputControl control) {
                main.OnP3LeftPressed(pressed, control);
            }

            public void OnRight(bool pressed, InputControl control) {
                main.OnP3RightPressed(pressed, control);
            }

            public void OnStart(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

            public void OnUp(bool pressed, InputControl control) {
                main.OnP3UpPressed(pressed, control);
            }

            public void OnX(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

            public void OnY(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

            public void OnZ(bool pressed, InputControl control) {
                main.OnP3Action(pressed, control);
            }

        }

        /// <summary>
        /// Same mapping for slot 3; its directions are dropped while connected.
        /// </summary>
        class Player4Binder : IInputBinder {

            private RomSelectScreenUIBehaviour main;

            public Player4Binder(RomSelectScreenUIBehaviour main) => this.main = main;

            public void OnA(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

            public void OnBack(bool pressed, InputControl control) {
                main.OnBack(pressed, control);
            }

            public void OnB(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

            public void OnC(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

            public void OnDown(bool pressed, InputControl control) {
                main.OnP4DownPressed(pressed, control);
            }

            public void OnLeft(bool pressed, InputControl control) {
                main.OnP4LeftPressed(pressed, control);
            }

            public void OnRight(bool pressed, InputControl control) {
                main.OnP4RightPressed(pressed, control);
            }

            public void OnStart(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

            public void OnUp(bool pressed, InputControl control) {
                main.OnP4UpPressed(pressed, control);
            }

            public void OnX(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

            public void OnY(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

            public void OnZ(bool pressed, InputControl control) {
                main.OnP4Action(pressed, control);
            }

        }
    }
}
