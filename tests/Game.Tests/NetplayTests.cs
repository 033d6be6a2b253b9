using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Fusion;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using Sor2NewEra.Netplay;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// Netplay jobs with a host and a client in one process. The game keeps its netplay and chat behaviours in
    /// statics, one per process, so each peer takes its own frames: its statics are set and only its runners read
    /// their messages.
    /// </summary>
    [Collection("Engine")]
    public class NetplayTests
    {
        private readonly Peer host;
        private readonly Peer client;

        // The tests' process keeps its sessions on a free port of its own, apart from the starts running here.
        static NetplayTests()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Environment.SetEnvironmentVariable("FUSION_PORT", ((IPEndPoint)free.LocalEndpoint).Port.ToString());
            free.Stop();
        }

        public NetplayTests()
        {
            TestPack.Register();
            new GameObject("Error text").AddComponent<ErrorDisplayBehaviour>();
            host = new Peer("Host");
            client = new Peer("Client");
        }

        [Fact]
        public void QuickPlayHostsWhenNoSessionIsOpenAndJoinsTheOpenOne()
        {
            Assert.True(Run(host, () => host.Netplay.EnterQuickGameLobby()));
            Assert.True(Run(client, () => client.Netplay.EnterQuickGameLobby()));

            Assert.True(host.Netplay.IsHost && host.Netplay.IsPublic);
            Assert.False(client.Netplay.IsHost);
            Assert.Equal(host.Netplay.LobbyCode, client.Netplay.LobbyCode);
            Assert.Equal((0, 1), (host.Netplay.LocalPlayerId, client.Netplay.LocalPlayerId));
        }

        [Fact]
        public void QuickPlaySkipsAPublicSessionOfAnotherVersion()
        {
            string version = GameSessionConfiguration.ApplicationMajorMinor;
            GameSessionConfiguration.ApplicationMajorMinor = "0.0";
            Assert.True(Run(host, () => host.Netplay.EnterQuickGameLobby()));
            GameSessionConfiguration.ApplicationMajorMinor = version;
            Assert.True(Run(client, () => client.Netplay.EnterQuickGameLobby()));

            Assert.True(client.Netplay.IsHost);
            Assert.NotEqual(host.Netplay.LobbyCode, client.Netplay.LobbyCode);
        }

        [Fact]
        public void PrivateGameReusesItsCodeAndIsJoinedByCodeAndRegion()
        {
            Assert.True(Run(host, () => host.Netplay.HostPrivateLobby()));
            string code = host.Netplay.LobbyCode;
            Assert.Equal(NetplayBehaviour.LobyCodeLength, code.Length);
            Assert.False(host.Netplay.IsPublic);
            host.Netplay.Disconnect();
            Frames(10);
            Assert.True(Run(host, () => host.Netplay.HostPrivateLobby()));
            Assert.Equal(code, host.Netplay.LobbyCode);

            // Generated codes never hold a 0.
            Assert.False(Run(client, () => client.Netplay.JoinPrivateLobby("0000", host.Netplay.Region)));
            Assert.Equal("Unable to join '0000': GameNotFound", ErrorText.text);
            Assert.True(Run(client, () => client.Netplay.JoinPrivateLobby(code, host.Netplay.Region)));
            Assert.Equal(code, client.Netplay.LobbyCode);
        }

        [Fact]
        public void ChatLinesTypedInAGameShowForTheOtherAndTheKeysEndingThemDoNotReachTheGame()
        {
            GameSessionBehavior game = EnterGame();
            Assert.True(RunUntil(host, () => game.GameStateReadonly.sceneState == SceneState.InGame, 300));

            // Two lines sent with Enter, one dropped with Escape: the game runs on.
            TypeChatLine("hi", Key.Enter);
            TypeChatLine("yo", Key.Enter);
            TypeChatLine("no", Key.Escape);
            Frames(4);
            Assert.Equal("1P: hi\n1P: yo", client.MessagesText.text);
            Assert.False(game.IsGamePaused);

            // With the line closed, Enter is Start again: it pauses.
            Tap(Key.Enter);
            Assert.True(game.IsGamePaused);
        }

        [Fact]
        public void InGamePauseFramesAreSharedByHostAndClient()
        {
            Connect();
            GameSessionConfiguration.playersId = new[] { 1, 2, -1, -1 };
            host.TakeStatics();
            host.Netplay.SpawnGameNetworkState();
            Frames(4);
            var hostState = (GameNetworkBehaviour)host.Netplay.CurrentState;
            var clientState = (GameNetworkBehaviour)client.Netplay.CurrentState;

            // Both players ready: the game runs.
            host.TakeStatics();
            hostState.RPC_OnPlayerReady(true, 0);
            client.TakeStatics();
            clientState.RPC_OnPlayerReady(true, 0);
            Frames(4);
            Assert.True(hostState.AllPlayersReady && clientState.AllPlayersReady);

            // The client pauses at frame 240: both hold the game there.
            client.TakeStatics();
            clientState.RPC_OnPlayerReady(false, 240);
            Frames(4);
            Assert.Equal((240, 240), (hostState.PauseFrame, clientState.PauseFrame));
        }

        [Fact]
        public void SelectScreenPicksReachTheHostWhichStartsBothWithItsSessionData()
        {
            RomSelectScreenUIBehaviour screen = EnterSelectScreen();

            // The client picks Blaze and is ready (what its screen sends): the host's screen shows it.
            var clientState = (SelectScreenNetworkBehaviour)client.Netplay.CurrentState;
            client.TakeStatics();
            clientState.RPC_PlayerCharacterSelection(2);
            clientState.RPC_PlayerPaletteSelection(1);
            clientState.RPC_PlayerSetReady(true);
            Frames(2);
            Assert.True(screen.IsPlayersReady(1));
            Assert.Equal((2, 1), (GameSessionConfiguration.playersId[1], GameSessionConfiguration.playersPaletteId[1]));

            // The host gets ready: it starts, and its session data replace the client's own picks.
            host.TakeStatics();
            screen.OnP1Action(true, null);
            GameSessionConfiguration.playersId = new[] { 3, 3, 3, 3 };
            Frame(client);
            Assert.Equal(new[] { 0, 2, -1, -1 }, GameSessionConfiguration.playersId);
            Assert.False(host.Netplay.IsPublic || host.Netplay.CurrentState.Runner.SessionInfo.IsOpen);

            // After its fade the host spawns the game's state, which reaches the client, and loads the game.
            Assert.True(RunUntil(host, () => GameSessionBehavior.Instance != null, 300));
            Frames(1);
            Assert.IsType<GameNetworkBehaviour>(host.Netplay.CurrentState);
            Assert.IsType<GameNetworkBehaviour>(client.Netplay.CurrentState);
        }

        [Fact]
        public void APlayerWhoLeavesTheLobbyReadyLeavesItsSlotEmptyAndNotReady()
        {
            // Ninpo Kage Bunshin shows no press-start prompts on the select screen.
            RomSelectScreenUIBehaviour screen = EnterSelectScreen(settings: () => GameSessionConfiguration.data.hasNinpoKageBunshin = true);
            var clientState = (SelectScreenNetworkBehaviour)client.Netplay.CurrentState;
            client.TakeStatics();
            clientState.RPC_PlayerCharacterSelection(2);
            clientState.RPC_PlayerSetReady(true);
            Frames(2);
            Assert.True(screen.IsPlayersReady(1));

            client.TakeStatics();
            client.Netplay.Disconnect();
            var log = new StringWriter();
            Engine.Output = log;
            Frames(10);
            Engine.Output = Console.Out;
            Assert.DoesNotContain("Exception", log.ToString());
            Assert.Equal(-1, GameSessionConfiguration.playersId[1]);
            Assert.False(screen.IsPlayersReady(1));
        }

        [Fact]
        public void InGameInputsAreRelayedWithTheirFrameAndAChecksumMismatchResyncs()
        {
            GameSessionBehavior game = EnterGame();
            var hostState = (GameNetworkBehaviour)host.Netplay.CurrentState;
            var clientState = (GameNetworkBehaviour)client.Netplay.CurrentState;
            var cycle = (GameCycle)Get(game, "gameCycle");

            // The client's input reaches the host's game for the frame it was made at.
            var added = new List<(int player, int frame, InputEventState right)>();
            cycle.InputBuffer.OnInputAdded += (player, frame, input) => added.Add((player, frame, input.right));
            int inputFrame = game.CurrentFrame + 2;
            client.TakeStatics();
            clientState.OnPlayerInput(inputFrame, new InputEvent { right = InputEventState.Pressed });
            Frame(host);
            Assert.Equal(new[] { (1, inputFrame, InputEventState.Pressed) }, added);

            // Every 180 frames the host sends the checksum of a past frame. The client's state of frame 180 is
            // made to differ: it asks for a resync, and the host sends its state to everyone.
            Assert.True(RunUntil(host, () => (int)Get(hostState, "lastSyncFrame") == 180, 600));
            var states = (GameModel[])Get(cycle, "statesBuffer");
            states[180 % states.Length].randomNumber++;
            Frame(client);
            Assert.Equal("Resynching...", ErrorText.text);
            Assert.False(game.IsGameRunning);

            // Each side takes the frames its routines wait: the client asks a frame later; the host stops, sends
            // its state and runs on, a frame apart; the client waits for its game, stops, loads the state and runs on.
            foreach (Peer side in new[] { client, host, host, host, client, client, client, host })
            {
                Frame(side);
            }
            Assert.True((int)Get(clientState, "lastSyncFrame") > 180);
            Assert.Equal(Get(hostState, "lastSyncFrame"), Get(clientState, "lastSyncFrame"));
            Assert.True(game.IsGameRunning);
        }

        [Fact]
        public void ClientReturnsToTheMainMenuWithItsOwnSettingsWhenTheHostLeaves()
        {
            // The client's own settings, in its preferences, are normal; the host's game is hard.
            EnterSelectScreen(client, () =>
            {
                GameSessionConfiguration.difficulty = 2;
                GameSessionConfiguration.SaveToPlayerPrefs();
                GameSessionConfiguration.difficulty = 6;
            });
            Assert.Equal(6, GameSessionConfiguration.difficulty);

            host.TakeStatics();
            host.Netplay.Disconnect();
            // The host restores its own settings: in this one process, the client's are the host's again.
            GameSessionConfiguration.difficulty = 6;
            Assert.True(RunUntil(client, () => GameObject.Find("Main menu") != null, 300));
            Assert.Equal(2, GameSessionConfiguration.difficulty);
            Assert.False(client.Netplay.IsConnected);
        }

        [Fact]
        public void ClientLoadsTheGameTheHostStartsAndLeavesItWhenTheHostLeaves()
        {
            EnterSelectScreen(client, () => GameSessionConfiguration.SaveToPlayerPrefs());

            // What the host's screen does once all are ready: it sends its session data and, after its fade,
            // spawns the game's state. The client's screen loads the game with the host's picks.
            host.TakeStatics();
            GameSessionConfiguration.playersId = new[] { 0, 2, -1, -1 };
            var session = new MemoryStream();
            GameSessionConfiguration.Write(new BinaryWriter(session), false, true, true);
            ((SelectScreenNetworkBehaviour)host.Netplay.CurrentState).RPC_AllPlayersReady(session.ToArray());
            host.Netplay.SpawnGameNetworkState();
            // The client's own picks, until the host's session data arrive.
            GameSessionConfiguration.playersId = new[] { 0, -1, -1, -1 };
            Assert.True(RunUntil(client, () => GameSessionBehavior.Instance != null, 300));
            Assert.IsType<GameNetworkBehaviour>(client.Netplay.CurrentState);
            Assert.Equal(new[] { 0, 2, -1, -1 }, GameSessionConfiguration.playersId);

            // The host's game is ready (what its session sends), then the client's: the client's game runs its scene.
            host.TakeStatics();
            ((GameNetworkBehaviour)host.Netplay.CurrentState).RPC_OnPlayerReady(true, 0);
            GameSessionBehavior game = GameSessionBehavior.Instance;
            Assert.True(RunUntil(client, () => (bool)Get(game, "isGameReadyToRun"), 600));
            Frame(host);
            Assert.True(RunUntil(client, () => game.GameStateReadonly.sceneState == SceneState.InGame && game.IsGameRunning, 300));

            // The host leaves mid-game (restoring its own settings in this one process): the client's game, left at
            // once, returns to the main menu with the client's own picks and throws nothing.
            host.TakeStatics();
            host.Netplay.Disconnect();
            GameSessionConfiguration.playersId = new[] { 0, 2, -1, -1 };
            var log = new StringWriter();
            Engine.Output = log;
            bool inMainMenu = RunUntil(client, () => GameObject.Find("Main menu") != null, 300);
            Engine.Output = Console.Out;
            Assert.True(inMainMenu);
            Assert.DoesNotContain("Exception", log.ToString());
            Assert.Equal(new[] { 0, -1, -1, -1 }, GameSessionConfiguration.playersId);
            Assert.False(client.Netplay.IsConnected);
        }

        // The boot scene's lasting objects and the settings as the intro loads them, host and client in one
        // session, and the select screen loaded on one side's frame: the one scene graph holds that side's screen,
        // the other side has only its network objects.
        private RomSelectScreenUIBehaviour EnterSelectScreen(Peer side = null, Action settings = null)
        {
            side ??= host;
            side.TakeStatics();
            SceneManager.LoadScene(0);
            Frame(side);
            GameSessionConfiguration.LoadFromPlayerPrefs();
            GlobalInput.Instance.LoadControls();
            GameSessionConfiguration.data = GameModes.GetGameSessionDataForGameMode(GameSessionConfiguration.gameMode);
            GameSessionConfiguration.playersId = new[] { 0, -1, -1, -1 };
            GameSessionConfiguration.playersPaletteId = new[] { 0, 0, 0, 0 };
            settings?.Invoke();
            Connect();
            side.TakeStatics();
            SceneManager.LoadScene("SelectScreen");
            Frame(side);
            return GameObject.Find("Select screen").GetComponent<RomSelectScreenUIBehaviour>();
        }

        // The host starts a game with the client as player 2 (Blaze); the client's game is ready too (what its session
        // sends): the host's game runs.
        private GameSessionBehavior EnterGame()
        {
            RomSelectScreenUIBehaviour screen = EnterSelectScreen();
            client.TakeStatics();
            ((SelectScreenNetworkBehaviour)client.Netplay.CurrentState).RPC_PlayerCharacterSelection(2);
            ((SelectScreenNetworkBehaviour)client.Netplay.CurrentState).RPC_PlayerSetReady(true);
            Frames(2);
            host.TakeStatics();
            screen.OnP1Action(true, null);
            Assert.True(RunUntil(host, () => GameSessionBehavior.Instance != null, 300));
            Frames(1);
            GameSessionBehavior game = GameSessionBehavior.Instance;
            client.TakeStatics();
            ((GameNetworkBehaviour)client.Netplay.CurrentState).RPC_OnPlayerReady(true, 0);
            Assert.True(RunUntil(host, () => game.IsGameRunning, 600));
            return game;
        }

        // The host opens its chat line, types the text and ends the line with the given key.
        private void TypeChatLine(string text, Key end)
        {
            host.Chat.OpenChatInput();
            foreach (char character in text)
            {
                Tap((Key)Enum.Parse(typeof(Key), character.ToString(), true));
            }
            Tap(end);
        }

        // Holds a key for five of the host's frames, then lets it go for five.
        private void Tap(Key key)
        {
            foreach (bool down in new[] { true, false })
            {
                Keyboard.current.SetKey(key, down);
                for (int i = 0; i < 5; i++)
                {
                    Frame(host);
                }
            }
        }

        // Host and client in the same session, on the select screen's network state.
        private void Connect()
        {
            Assert.True(Run(host, () => host.Netplay.HostPrivateLobby()));
            Assert.True(Run(client, () => client.Netplay.JoinPrivateLobby(host.Netplay.LobbyCode, host.Netplay.Region)));
        }

        // Starts a netplay task as the given peer and runs both peers' frames until it ends.
        private bool Run(Peer side, Func<Task<bool>> start)
        {
            side.TakeStatics();
            Task<bool> task = start();
            var clock = Stopwatch.StartNew();
            while (!task.IsCompleted && clock.ElapsedMilliseconds < 10000)
            {
                Frames(1);
                Thread.Sleep(5);
            }
            return task.Result;
        }

        private void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(host);
                Frame(client);
            }
        }

        // Steps one side's frames (both sides' with none) until the condition holds.
        private bool RunUntil(Peer side, Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                if (side == null)
                {
                    Frames(1);
                }
                else
                {
                    Frame(side);
                }
            }
            return condition();
        }

        private void Frame(Peer side)
        {
            side.TakeStatics();
            host.EnableRunners(side == host);
            client.EnableRunners(side == client);
            Engine.Frame();
        }

        private sealed class Peer
        {
            public readonly NetplayBehaviour Netplay;
            public readonly ChatMonoBehaviour Chat;

            public Peer(string name)
            {
                var root = new GameObject(name);
                UnityEngine.Object.DontDestroyOnLoad(root);
                Netplay = Child(root, "Netplay").AddComponent<NetplayBehaviour>();
                Set(Netplay, "selectScreenNetworkPrefab", Prefab<SelectScreenNetworkBehaviour>(root));
                Set(Netplay, "gameNetworkPrefab", Prefab<GameNetworkBehaviour>(root));
                var chat = Child(root, "Chat");
                chat.SetActive(false);
                Chat = chat.AddComponent<ChatMonoBehaviour>();
                Set(Chat, "messagesText", Child(chat, "Messages").AddComponent<TMP_Text>());
                Set(Chat, "inputText", Child(chat, "Input").AddComponent<TMP_Text>());
                chat.SetActive(true);
            }

            public TMP_Text MessagesText => (TMP_Text)Get(Chat, "messagesText");

            public void TakeStatics()
            {
                typeof(NetplayBehaviour).GetProperty(nameof(NetplayBehaviour.Instance)).SetValue(null, Netplay);
                typeof(ChatMonoBehaviour).GetProperty(nameof(ChatMonoBehaviour.Instance)).SetValue(null, Chat);
            }

            // Only the runners of the peer taking its frame read their messages; with one keyboard in the process,
            // only its chat reads the keys.
            public void EnableRunners(bool enabled)
            {
                foreach (Transform child in Netplay.transform)
                {
                    if (child.GetComponent<NetworkRunner>() is NetworkRunner runner && runner)
                    {
                        runner.enabled = enabled;
                    }
                }
                Chat.enabled = enabled;
            }

            private static GameObject Child(GameObject parent, string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent.transform, false);
                return go;
            }

            private static T Prefab<T>(GameObject parent) where T : MonoBehaviour
            {
                var go = Child(parent, typeof(T).Name);
                go.SetActive(false);
                return go.AddComponent<T>();
            }
        }

        private static TMP_Text ErrorText => ((ErrorDisplayBehaviour)typeof(ErrorDisplayBehaviour)
            .GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).GetComponent<TMP_Text>();

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
