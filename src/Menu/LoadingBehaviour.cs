/*
 * Finds and validates the Streets of Rage 2 ROM, builds the content packs from it, and then moves
 * to the title screen. Start tries the saved path, or the default Steam path if none is saved.
 * TryStartLoadingRomData reads the file, runs the integrity check, and starts loading when the
 * check passes. Otherwise the open-ROM button lets the player pick a file, and the error popup can
 * still go ahead with that file. Loading runs once per coroutine: first the ROM pack, then the
 * local packs. It then either fades straight to the title screen or waits for any button press.
 */
using Sor2NewEra.Gameplay;
using Sor2NewEra.Realm;
using Sor2NewEra.RomExtract;
using System;
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static RetroTVFX.DemoSceneStuffs;

namespace Sor2NewEra.Menu
{
    [RequireComponent(typeof(AudioSource))]
    public class LoadingBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Used as the first try when PlayerPrefs holds no saved ROM path.
        /// </summary>
        private static readonly string DefaultSor2SteamPath = @"C:/Program Files (x86)/Steam/steamapps/common/Streets of Rage 2/Streets of Rage 2.bin";
        public const string RomPathPrefsKey = "RomPath";

        [SerializeField] private GameObject openRomButton;
        [SerializeField] private GameObject loadingText;
        [SerializeField] private GameObject invalidRomPopupObject;
        [SerializeField] private Text invalidRomErrorsText;
        [SerializeField] private TMP_Text ownRomText;
        [SerializeField] private TextAsset dataAsset;
        [SerializeField] private TextAsset extraDataAsset;

        /// <summary>
        /// Non-null while a load is running, so a second request is ignored until it ends.
        /// </summary>
        private Coroutine loadDataCoroutine;
        /// <summary>
        /// The last path tried, whether it passed or not. ProceedWithRequestedPath reuses it.
        /// </summary>
        private string requestedPath;
        
        private void Start()
        {
            string lastRomPath = PlayerPrefs.GetString(RomPathPrefsKey);
            if (String.IsNullOrEmpty(lastRomPath))
            {
                lastRomPath = DefaultSor2SteamPath;
            }
            FadeCanvasLocator.Canvas.FadeIn(
                onFadeInAction: () =>
                {
                    ownRomText.gameObject.SetActive(true);
                    // Any issue other than None, including a read failure that maps to
                    // InvalidFile, leaves the open-ROM button visible.
                    if (String.IsNullOrEmpty(lastRomPath) || TryStartLoadingRomData(lastRomPath) != RomIntegrityChecker.RomIntegrityIssues.None)
                    {
                        openRomButton.SetActive(true);
                    }
                }, 
                fadeTimeMultiplier: 4);
        }

        private RomIntegrityChecker.RomIntegrityIssues TryStartLoadingRomData(string path)
        {
            var issues = RomIntegrityChecker.RomIntegrityIssues.None;
            // Stored before reading, so the popup can still proceed with this path if the read or
            // the check fails.
            requestedPath = path;
            try
            {
                // The whole file is read into memory and parsed big-endian, which matches the Mega
                // Drive's byte order.
                using var reader = new BinaryReaderBigEndian(new MemoryStream(SimpleFileBrowser.FileBrowserHelpers.ReadBytesFromFile(path)));
                issues = RomIntegrityChecker.CheckRomIntegrity(reader);
            }
            catch (Exception e)
            {
                ErrorDisplayBehaviour.LogError("Unable to load ROM data from '" + path + "'", e);
                // Any exception is logged and reported as InvalidFile, so callers handle it like a
                // failed check.
                return RomIntegrityChecker.RomIntegrityIssues.InvalidFile;                
            }
            if (issues == RomIntegrityChecker.RomIntegrityIssues.None)
            {
                DisplayLoadingAndLoadData(path);
            }
            return issues;
        }

        public void OnOpenRomClicked()
        {
            openRomButton.SetActive(false);
            StartCoroutine(RequestOriginalRomEnumerator());
        }

        private IEnumerator RequestOriginalRomEnumerator()
        {
            // The saved path is cleared first, so it is only saved again once a chosen file passes
            // the check.
            PlayerPrefs.DeleteKey(RomPathPrefsKey);

            var filter = new SimpleFileBrowser.FileBrowser.Filter("Mega Drive ROM", ".bin", ".68K", ".SGD", ".smd", ".md");
            SimpleFileBrowser.FileBrowser.SetFilters(true, filter);
            yield return SimpleFileBrowser.FileBrowser.WaitForLoadDialog(
                    pickMode: SimpleFileBrowser.FileBrowser.PickMode.Files,
                    allowMultiSelection: false,
                    initialPath: Application.dataPath,
                    title: "Load an original 'Streets of Rage 2' ROM",
                    loadButtonText: "Select");

            var paths = SimpleFileBrowser.FileBrowser.Result;
            // A cancelled dialog, or anything other than exactly one file, brings the button back
            // and ends.
            if (paths == null || paths.Length != 1)
            {
                openRomButton.SetActive(true);
                yield break;
            }

            requestedPath = paths[0];

            var issues = TryStartLoadingRomData(requestedPath);
            if (issues == RomIntegrityChecker.RomIntegrityIssues.None)
            {
                invalidRomPopupObject.SetActive(false);
                ownRomText.gameObject.SetActive(true);
                // The path is saved only when the integrity check passes.
                PlayerPrefs.SetString(RomPathPrefsKey, requestedPath);
            }
            else
            {
                ShowInvalidRomPopupWithError(issues.ToString());
            }
        }

        private void ShowInvalidRomPopupWithError(string error)
        {
            invalidRomPopupObject.SetActive(true);
            ownRomText.gameObject.SetActive(false);
            invalidRomErrorsText.text = error;
        }

        /// <summary>
        /// Lets the player load a file that failed the integrity check or the extraction, using the last tried path.
        /// </summary>
        public void ProceedWithRequestedPath()
        {
            invalidRomPopupObject.SetActive(false);
            ownRomText.gameObject.SetActive(true);
            // Bypasses the integrity check; the extraction in LoadData can still fail and reopen
            // the popup.
            DisplayLoadingAndLoadData(requestedPath);
        }

        private void DisplayLoadingAndLoadData(string romPath)
        {
            // Prevents two overlapping loads, for example when the player clicks Proceed during a
            // load.
            if (loadDataCoroutine != null)
                return;
            loadDataCoroutine = StartCoroutine(DisplayLoadingAndLoadDataEnumerator(romPath));
        }

        private IEnumerator DisplayLoadingAndLoadDataEnumerator(string romPath)
        {
            ownRomText.text = "<b>By proceeding, you declare that you rightfully own<br>the original Streets of Rage 2 ROM found at:</b>\n\"" + romPath + "\"";
            loadingText.gameObject.SetActive(true);
            // Waits one frame so the loading text and disclaimer are drawn before the blocking
            // LoadData call.
            yield return null;
            LoadData(romPath);
            loadingText.gameObject.SetActive(false);
            loadDataCoroutine = null;
            ownRomText.text = "\n\n" + ownRomText.text + "\n\n(press any button to continue)";
        }

        private void LoadData(string romPath)
        {
            SetupRomData(romPath);
            // A failed extraction stays on the popup with its error: the title screen needs the pack
            if (RomContentPackSetup.exception != null)
                return;
            SetupLocalData();
            // If the open-ROM button is still showing, the game goes straight to the title screen;
            // otherwise it waits for any button press.
            if (openRomButton.activeSelf)
            {
                FadeToTitleScreen();
            }
            else
            {
                InputSystem.onEvent += OnAnyKey;               
            }
        }

        private void OnAnyKey(InputEventPtr eventPtr, InputDevice device)
        {
            // Only state events carry control values that ReadValueFromEvent can read.
            if (!eventPtr.IsA<StateEvent>() && !eventPtr.IsA<DeltaStateEvent>())
                return;
            var controls = device.allControls;
            // The input system's global press threshold; a button counts once its value reaches
            // it.
            var buttonPressPoint = InputSystem.settings.defaultButtonPressPoint;
            for (var i = 0; i < controls.Count; ++i)
            {
                var control = controls[i] as ButtonControl;
                if (control == null || control.synthetic || control.noisy)
                    continue;

                // Skip controls that haven't crossed a button press threshold.
                if (control.ReadValueFromEvent(eventPtr, out var magnitude) && magnitude >= buttonPressPoint)
                {
                    // Unsubscribes before fading, so the global handler fires only once.
                    InputSystem.onEvent -= OnAnyKey;
                    FadeToTitleScreen();
                    return;
                }
            }
        }

        private void FadeToTitleScreen()
        {
            FadeCanvasLocator.Canvas.FadeOut(() => SceneManager.LoadScene("TitleScreen"), fadeTimeMultiplier: 2);
        }

        private void SetupRomData(string romPath)
        {
            using (var reader = new BinaryReaderBigEndian(new MemoryStream(SimpleFileBrowser.FileBrowserHelpers.ReadBytesFromFile(romPath))))
            {
                RomContentPackSetup.Setup(reader, dataAsset, extraDataAsset);
            }
            if (RomContentPackSetup.exception != null)
            {
                // On failure the full exception is shown in the popup and the open-ROM button
                // returns, so another file can be chosen.
                Debug.LogException(RomContentPackSetup.exception);
                ShowInvalidRomPopupWithError(RomContentPackSetup.exception.ToString());
                openRomButton.SetActive(true);
            }
        }

        private void SetupLocalData()
        {
            foreach (string hash in LocalContentPackSetup.GetLocalContentpackHashs())
            {
                LocalContentPackSetup.Setup(hash);
            }
        }
    }
}
