/*
 * Manages the on-screen touch buttons used in game, and also a config mode where the player drags
 * them to new positions. Config mode is on when controlsRebindObject is assigned. Button positions
 * are saved to PlayerPrefs under an index key and loaded back when the object is enabled. Setup is
 * delayed by several frames with forced canvas updates, and isInitialized only lets Update drag
 * buttons after it finishes. TouchScreenInputEntity calls GetNearestButtonId and OnPressed to map
 * touches to buttons and to tint them. The pause, quit, chat, save and load buttons are shown or
 * hidden based on pause and netplay state.
 */
using Fusion.Photon.Realtime;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Netplay;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sor2NewEra.Menu
{
    public class TouchScreenInGameButtonsBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The key is the prefix followed by the button index, for example "touchX_3" for button 3.
        /// </summary>
        private const string PlayerPrefsButtonXPrefix = "touchX_";
        private const string PlayerPrefsButtonYPrefix = "touchY_";
        private bool IsConfigMode => controlsRebindObject != null;

        [SerializeField] private GameObject controlsRebindObject;
        [SerializeField] private Color pressedColor;
        [SerializeField] private GameObject pauseButton;
        [SerializeField] private GameObject quitButton;
        [SerializeField] private GameObject chatButton;
        [SerializeField] private GameObject saveButton;
        [SerializeField] private GameObject loadButton;
        /// <summary>
        /// Element 0 acts as a direction pad for TouchScreenInputEntity; element i above 0 maps to
        /// bind i + 3.
        /// </summary>
        [SerializeField] private GameObject[] buttons;
        private RectTransform draggedControl;
        private RectTransform cachedRectTransform;
        private Camera cachedCamera;
        private bool isInitialized;

        private void OnEnable()
        {
            StartCoroutine(DelayedEnableEnumerator());
        }

        private IEnumerator DelayedEnableEnumerator()
        {
            // The layout is given two frames and a forced canvas update before saved positions are
            // applied, so they are not overwritten by a pending layout pass.
            yield return null;
            Canvas.ForceUpdateCanvases();
            yield return null;
            
            Load();
            pauseButton.SetActive(IsConfigMode == false);
            chatButton.SetActive(IsConfigMode == false && NetplayBehaviour.Instance.IsConnected);
            saveButton.SetActive(false);
            loadButton.SetActive(false);
            
            if (IsConfigMode)
            {
                FadeCanvasLocator.Canvas.FadeIn(fadeTimeMultiplier: 1);
                // In config mode the quit button is centred horizontally and keeps its height.
                var pos = quitButton.transform.localPosition;
                quitButton.transform.localPosition = new Vector3(0, pos.y, pos.z);
                quitButton.SetActive(true);
            }

            yield return null;
            Canvas.ForceUpdateCanvases();
            yield return null;
            
            isInitialized = true;
        }

        private void OnDisable()
        {
            isInitialized = false;
        }

        /// <summary>
        /// In config mode the touch drags the buttons, once the delayed setup has placed them.
        /// </summary>
        private void Update()
        {
            if (isInitialized && IsConfigMode && Touchscreen.current != null)
            {
                UpdateConfigureMode();
            }
        }

        /// <summary>
        /// Anchors the control to the corner of its quadrant, based on where its local position
        /// falls. For example, (-200, 50) gives anchor (0, 1), the top-left corner.
        /// </summary>
        private void UpdateAnchors(RectTransform transform)
        {
            var pos = (Vector2)transform.localPosition;
            var anchor = new Vector2();
            anchor.x = pos.x < 0 ? 0 : 1;
            anchor.y = pos.y < 0 ? 0 : 1;
            transform.anchorMin = transform.anchorMax = anchor;
        }

        private void Load()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // float.MinValue marks a missing key, so buttons with no saved position keep their
                // scene layout.
                var pos = new Vector2(
                    PlayerPrefs.GetFloat(PlayerPrefsButtonXPrefix + i, float.MinValue), 
                    PlayerPrefs.GetFloat(PlayerPrefsButtonYPrefix + i, float.MinValue));

                if (pos.x != float.MinValue && pos.y != float.MinValue)
                {
                    SetupPosition(i, pos);
                }
            }
        }

        /// <summary>
        /// Checks every button and keeps a new one only when it is strictly nearer, so on a tie the
        /// lower index wins. The offset is the vector from the chosen button's centre to the
        /// position.
        /// </summary>
        public (int index, Vector2 localPositionOffset) GetNearestButtonId(Vector2 position)
        {
            int index = -1;
            float minDistance = float.MaxValue;
            for (int i = 0; i < buttons.Length; i++)
            {
                float distance = Vector2.Distance(buttons[i].transform.localPosition, position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    index = i;
                }
            }
            var offset = position - (Vector2)buttons[index].transform.localPosition;
            return (index, offset);
        }

        public void SetupPosition(int index, Vector2 position)
        {
            var buttonTransform = buttons[index].GetComponent<RectTransform>();
            // Changing the anchors keeps the anchoredPosition, which moves the local position, so
            // the point is assigned again after UpdateAnchors.
            buttonTransform.localPosition = position;
            UpdateAnchors(buttonTransform);
            buttonTransform.localPosition = position;
        }

        public void SaveToPlayerPrefs()
        {
            for(int i = 0; i < buttons.Length; i++)
            {
                var pos = (Vector2)buttons[i].transform.localPosition;
                PlayerPrefs.SetFloat(PlayerPrefsButtonXPrefix + i, pos.x);
                PlayerPrefs.SetFloat(PlayerPrefsButtonYPrefix + i, pos.y);
            }
        }

        public void OnPressed(int index, bool pressed)
        {
            SetColor(index, pressed ? pressedColor : Color.white);
        }

        private void SetColor(int index, Color color)
        {
            buttons[index].GetComponent<Image>().color = color;
        }

        private void SetControlsVisibility(bool visible)
        {
            // Only the first button is checked to decide whether the buttons are already in the
            // wanted state.
            if (buttons[0].activeSelf == visible)
                return;

            foreach (GameObject button in buttons)
                button.SetActive(visible);
        }

        private RectTransform GetCanvasRect()
        {
            if (cachedRectTransform == null)
            {
                Canvas canvas = GetComponent<Canvas>();
                cachedRectTransform = GetComponent<RectTransform>();
                cachedCamera = canvas.worldCamera;
            }
            return cachedRectTransform;
        }

        private void UpdateConfigureMode()
        {
            RectTransform canvasRect = GetCanvasRect();
            TouchControl touch = Touchscreen.current.primaryTouch;
            // When the finger lifts, the dragged button is re-anchored to its new quadrant and its
            // position restored, then released.
            if (!touch.isInProgress)
            {
                if (draggedControl != null)
                {
                    var pos = (Vector2)draggedControl.localPosition;
                    UpdateAnchors(draggedControl);
                    draggedControl.localPosition = pos;
                    draggedControl = null;
                }
                return;                
            }
            var screenPosition = new Vector2(touch.position.x.ReadValue(), touch.position.y.ReadValue());
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, cachedCamera, out screenPosition);
            // Touches in this top-centre band (canvas units) are ignored; TouchScreenInputEntity
            // skips the same band.
            if (Mathf.Abs(screenPosition.x) < 90 && screenPosition.y > 90)
            {
                return;
            }
            // The position is clamped to stay 20 units inside each canvas edge.
            screenPosition.x = Mathf.Clamp(screenPosition.x, canvasRect.rect.xMin + 20, canvasRect.rect.xMax - 20);
            screenPosition.y = Mathf.Clamp(screenPosition.y, canvasRect.rect.yMin + 20, canvasRect.rect.yMax - 20);
            // The nearest button is chosen only at the start of a drag, so the same button follows
            // the finger even past others.
            if (draggedControl == null)
            {
                int index = GetNearestButtonId(screenPosition).index;
                draggedControl = buttons[index].GetComponent<RectTransform>();
            }
            draggedControl.localPosition = screenPosition;
        }

        public void OnPauseClicked()
        {
            GameSessionBehavior.Instance.TogglePause(true);
            UpdateButtonsVisibilityBasedOnPause();
        }

        private void UpdateButtonsVisibilityBasedOnPause()
        {
            bool gamePaused = GameSessionBehavior.Instance.IsGamePaused;
            quitButton.SetActive(gamePaused);
            saveButton.SetActive(gamePaused);
            // Loading is offered only offline or to the netplay host.
            loadButton.SetActive(gamePaused && (!NetplayBehaviour.Instance.IsConnected || NetplayBehaviour.Instance.IsHost));
        }

        public void OnChatClicked()
        {
            ChatMonoBehaviour.Instance?.OpenChatInput();
        }

        public void OnSaveClicked()
        {
            GameSessionBehavior.Instance.OnSaveStatePressed(true, null);
        }

        public void OnLoadClicked()
        {
            GameSessionBehavior.Instance.OnLoadStatePressed(true, null);
            UpdateButtonsVisibilityBasedOnPause();
        }

        public void OnQuitClicked()
        {
            if (IsConfigMode)
            {
                // Positions are saved before the fade, then the rebind screen replaces this one.
                SaveToPlayerPrefs();
                FadeCanvasLocator.Canvas.FadeOut(() =>
                {
                    controlsRebindObject.SetActive(true);
                    gameObject.SetActive(false);
                }, fadeTimeMultiplier: 2);
                return;
            }
            GameSessionBehavior.Instance.ReturnToMainMenu();
        }
    }
}
