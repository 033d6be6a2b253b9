using System.Collections;
using System.Collections.Generic;
using Sor2NewEra.Netplay;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Menu
{
    /// <summary>
    /// The chat overlay, kept across scenes. OpenChatInput shows a line to type on; Enter sends it
    /// and Escape drops it. While the line is open no binds are called, so typing neither moves
    /// the game nor the menus. Messages stay on screen for a few seconds after the line closes.
    /// </summary>
    public class ChatMonoBehaviour : MonoBehaviour
    {
        [SerializeField] private TMP_Text messagesText;
        [SerializeField] private TMP_Text inputText;
        [SerializeField] private int maxShownMessages = 5;
        [SerializeField] private float secondsToHideMessages = 5f;

        private readonly Queue<string> messages = new Queue<string>();
        private string typedMessage = "";
        private Keyboard typingKeyboard;

        public static ChatMonoBehaviour Instance { get; private set; }

        public static bool IsEnterChatOpen { get; private set; }

        /// <summary>
        /// The last ChatMonoBehaviour to run Awake becomes Instance, hidden until it is used.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            messagesText.gameObject.SetActive(false);
            inputText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing when the line is already open or there is no keyboard to type on.
        /// </summary>
        public void OpenChatInput()
        {
            if (IsEnterChatOpen || Keyboard.current == null)
                return;

            IsEnterChatOpen = true;
            typedMessage = "";
            typingKeyboard = Keyboard.current;
            typingKeyboard.onTextInput += OnTextInput;
            StopAllCoroutines();
            messagesText.gameObject.SetActive(true);
            inputText.gameObject.SetActive(true);
            DrawTypedMessage();
        }

        /// <summary>
        /// Closes the typing line. The messages hide at once when forced, otherwise after a delay.
        /// </summary>
        public void CloseChat(bool forceInstantly)
        {
            if (IsEnterChatOpen)
            {
                typingKeyboard.onTextInput -= OnTextInput;
                IsEnterChatOpen = false;
            }

            inputText.gameObject.SetActive(false);
            StopAllCoroutines();

            if (forceInstantly)
                messagesText.gameObject.SetActive(false);
            else
                StartCoroutine(HideMessagesEnumerator());
        }

        /// <summary>
        /// Shows a message from a player, numbered from 1 as on the select screen ("1P").
        /// </summary>
        public void OnNewChatMessage(int playerId, string message)
        {
            messages.Enqueue((playerId + 1) + "P: " + message);
            while (messages.Count > maxShownMessages)
                messages.Dequeue();

            messagesText.gameObject.SetActive(true);
            messagesText.text = string.Join("\n", messages);

            if (!IsEnterChatOpen)
            {
                StopAllCoroutines();
                StartCoroutine(HideMessagesEnumerator());
            }
        }

        private void OnTextInput(char character)
        {
            // Enter and backspace also arrive as characters; LateUpdate handles them as keys.
            if (char.IsControl(character))
                return;
            typedMessage += character;
            DrawTypedMessage();
        }

        /// <summary>
        /// Runs after every Update, so GlobalInput has already skipped this frame's keys while the
        /// line was still open. Enter and Escape end the line when they are let go: a key still held
        /// after the line closed would reach the game as a press through the in-game resync.
        /// </summary>
        private void LateUpdate()
        {
            if (!IsEnterChatOpen)
                return;

            if (typingKeyboard.backspaceKey.wasPressedThisFrame && typedMessage.Length > 0)
            {
                typedMessage = typedMessage.Substring(0, typedMessage.Length - 1);
                DrawTypedMessage();
            }
            else if (typingKeyboard.enterKey.wasReleasedThisFrame)
            {
                SendTypedMessage();
                CloseChat(false);
            }
            else if (typingKeyboard.escapeKey.wasReleasedThisFrame)
            {
                CloseChat(false);
            }
        }

        /// <summary>
        /// Online the message goes to every player, this one included, through the current network
        /// state; offline it is shown as the local player's.
        /// </summary>
        private void SendTypedMessage()
        {
            if (string.IsNullOrWhiteSpace(typedMessage))
                return;

            if (NetplayBehaviour.Instance.IsConnected)
                NetplayBehaviour.Instance.CurrentState.RPC_ChatMessage(typedMessage);
            else
                OnNewChatMessage(NetplayBehaviour.Instance.LocalPlayerId, typedMessage);
        }

        private void DrawTypedMessage()
        {
            inputText.text = "> " + typedMessage;
        }

        private IEnumerator HideMessagesEnumerator()
        {
            // Real time, so the messages still hide while the time scale is zero.
            yield return new WaitForSecondsRealtime(secondsToHideMessages);
            messagesText.gameObject.SetActive(false);
        }
    }
}
