using System;
using System.Diagnostics;
using System.IO;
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
        private readonly TMP_Text errorText;

        public NetplayTests()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "netplay-tests"));
            Engine.Reset();
            errorText = new GameObject("Error text").AddComponent<ErrorDisplayBehaviour>().GetComponent<TMP_Text>();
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
            Assert.Equal("Unable to join '0000': GameNotFound", errorText.text);
            Assert.True(Run(client, () => client.Netplay.JoinPrivateLobby(code, host.Netplay.Region)));
            Assert.Equal(code, client.Netplay.LobbyCode);
        }

        [Fact]
        public void ChatLineTypedByOnePlayerShowsForTheOther()
        {
            Connect();
            host.Chat.OpenChatInput();
            foreach (Key key in new[] { Key.H, Key.I, Key.Enter })
            {
                Keyboard.current.SetKey(key, true);
                Frame(host);
                Keyboard.current.SetKey(key, false);
                Frame(host);
            }
            Frames(4);

            Assert.Equal("1P: hi", client.MessagesText.text);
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
