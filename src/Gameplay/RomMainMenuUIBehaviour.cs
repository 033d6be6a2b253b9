/*
 * Drives the title-screen main menu on top of RomGenericMenuUIBehaviour. Awake builds a fixed list
 * of six rows, each bound to a callback, and OnEnable resets the screen each time it is shown.
 * Update hands input to the base loop. Most rows call ExitScreen with a callback that hides this
 * menu and the version canvas, then activates another serialized screen object. The play row does
 * one of three things: it loads SelectScreen directly, shows the lobby-code screen, or starts a
 * netplay task and waits in a coroutine before loading SelectScreen.
 */
using Sor2NewEra.Menu;
using Sor2NewEra.Netplay;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Gameplay
{
#nullable enable
    public class RomMainMenuUIBehaviour : RomGenericMenuUIBehaviour
    {
        // Options
        private MenuOption[] options;

        // GameObjects
        [SerializeField]
        private GameObject optionsObject;
        [SerializeField]
        private GameObject controlsObject;
        [SerializeField]
        private GameObject moreInfoObject;
        [SerializeField]
        private GameObject bestTimesObject;
        [SerializeField]
        private GameObject achievementsObject;
        [SerializeField]
        private GameObject LobbyCodeObject;
        [SerializeField]
        private GameObject versionCanvas;

        /// <summary>
        /// The text block starts one row higher (y 7 instead of 8) when the configured speedrun
        /// reference mode is anything other than the enum default.
        /// </summary>
        protected override IntVector2Model OptionsTextOffset => new IntVector2Model(12, HasBestTimes ? 7 : 8);

        protected override MenuOption[] Options => options;

        private bool HasBestTimes => GameSessionConfiguration.speedrunMode != default(SpeedrunService.SpeedrunReferenceMode);

        private void Awake()
        {
            // Row order matters here. ApplyOption treats the last row (MORE INFO) specially, and
            // the play row's choice index picks the switch case in OnPlayEnter: 0 local, 1 public
            // lobby, 2 private host, 3 join.
            options = new MenuOption[]
            {
                new MenuStringOption("PLAY MODE   ", new string[] { "LOCAL", "PUBLIC LOBBY", "PRIVATE GAME", "JOIN GAME" }, OnPlayEnter),
                new MenuOption("OPTIONS ", OnOptionsOption),
                new MenuOption("CONTROLS", OnControlsOption),
                new MenuOption("ACHIEVEMENTS", OnAchievementsOption),
                new MenuOption("BEST TIMES", OnBestTimesOption),
                new MenuOption("MORE INFO", OnInfoOption)
            };

            OnAwakeSetup(2);
            Darkener.UpdateDarkeness();
            PostEffects.UpdatePostEffects();
            Smoother.UpdateSmoothness();
        }

        private void OnEnable()
        {
            // This runs on every activation, so returning from any sub-screen stops the music,
            // resets the camera width and cursor, and shows the version canvas again after Hide
            // turned it off.
            OnEnableSetup();
            Music.MusicBehaviour.Instance.Stop();
            PixelPerfectCameraReference.SetCameraWidth(400);
            ResetSelectedOption();
            versionCanvas.SetActive(true);
        }

        private void Update()
        {
            OnUpdate();
        }

        protected override bool ApplyOption(int selectedOption, bool pressed)
        {
            if (base.ApplyOption(selectedOption, pressed))
            {
                // A handled press plays SE24 for every row except the last one (MORE INFO), which
                // plays nothing here.
                if (selectedOption != options.Length - 1)
                {
                    PlaySound("SE24");
                }
                return true;
            }
            return false;
        }

        private void Hide()
        {
            // Hides both this menu and the version canvas. Every sub-screen callback except MORE
            // INFO uses it.
            gameObject.SetActive(false);
            versionCanvas.SetActive(false);
        }

        private bool OnPlayEnter(int optionId, bool __)
        {
            // Touches to the right of x = 168 are ignored for this row, and the press reports
            // false.
            if (lastTouchPosition.x > 168f)
            {
                return false;
            }
            GameSessionConfiguration.recordedInputFilePath = null;
            GameSessionConfiguration.recordedSplitsFilePath = null;
            // The session data is rebuilt from the selected game mode; an unset pack hash in it
            // falls back to the original pack.
            GameSessionConfiguration.data = GameModes.GetGameSessionDataForGameMode(GameSessionConfiguration.gameMode);
            if (GameSessionConfiguration.data.gamePackHash == -1)
            {
                GameSessionConfiguration.data.gamePackHash = ContentPacks.OriginalPackHash;
            }
            Task<bool>? task = null;
            // For session data with Ninpo Kage Bunshin, the public lobby and private host choices
            // switch the configured mode to Anniversary. Local and join keep it.
            if (GameSessionConfiguration.data.hasNinpoKageBunshin && optionId != 0 && optionId != 3) // Lobbies don't support Ninpo Kage Bunshin
            {
                GameSessionConfiguration.gameMode = GameMode.Anniversary;
            }
            switch (optionId)
            {
                case 0: // Local
                    ExitScreen(() => SceneManager.LoadScene("SelectScreen"));
                    return true;
                case 1: // Public Lobby
                    task = NetplayBehaviour.Instance.EnterQuickGameLobby();
                    break;
                case 2: // Host Private
                    task = NetplayBehaviour.Instance.HostPrivateLobby();
                    break;
                case 3:
                    ExitScreen(() =>
                    {
                        Hide();
                        LobbyCodeObject.SetActive(true);
                    });
                    return true;
            }
            // Only cases 1 and 2 get here with a task; cases 0 and 3 return early with task still
            // null.
            StartCoroutine(TryEnterSelectScreenAfterTaskEnumerator(task));
            return true;
        }

        private IEnumerator TryEnterSelectScreenAfterTaskEnumerator(Task<bool>? task)
        {
            // ExitScreen is called without a callback before waiting on the netplay task. On a
            // false result, GlobalInput is reactivated and the fade canvas fades back in with no
            // scene change. On success, SelectScreen is loaded.
            ExitScreen();
            yield return new WaitUntil(() => task.IsCompleted);
            GlobalInput.IsActive = true;
            if (!task.Result)
            {
                GlobalInput.IsActive = true;
                FadeCanvasLocator.Canvas.FadeIn();
                yield break;
            }
            SceneManager.LoadScene("SelectScreen");
        }



        private bool OnOptionsOption(int a, bool __)
        {
            ExitScreen(() =>
            {
                Hide();
                optionsObject.SetActive(true);
            });
            return true;
        }

        private bool OnControlsOption(int a, bool pressed)
        {

            ExitScreen(() =>
            {
                Hide();
                controlsObject.SetActive(true);
            });
            return true;
        }

        private bool OnInfoOption(int a, bool __)
        {
            ExitScreen(() =>
            {
                moreInfoObject.SetActive(true);
                // Unlike the other rows, MORE INFO deactivates this object's parent instead of
                // calling Hide, so the whole parent hierarchy goes inactive along with the menu.
                transform.parent.gameObject.SetActive(false);
                versionCanvas.SetActive(false);
            });
            return true;
        }

        private bool OnBestTimesOption(int a, bool __)
        {
            ExitScreen(() =>
            {
                Hide();
                bestTimesObject.SetActive(true);
            });
            return true;
        }

        private bool OnAchievementsOption(int a, bool __)
        {
            ExitScreen(() =>
            {
                Hide();
                achievementsObject.SetActive(true);
            });
            return true;
        }

        /// <summary>
        /// This override is empty, so the back input does nothing on the main menu.
        /// </summary>
        public override void OnBack(bool pressed, InputControl? control)
        {

        }
    }
}
