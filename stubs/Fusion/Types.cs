// Stands in for Photon Fusion 1.x's plain data types: players, sessions, start arguments and results, and the
// runner callbacks interface with the callbacks the game implements.
using System;
using System.Collections.Generic;
using Fusion.Sockets;

namespace Fusion
{
    public enum GameMode
    {
        Host = 4,
        Client = 5,
    }

    public enum SessionLobby
    {
        Shared = 2,
        Custom = 3,
    }

    public enum ShutdownReason
    {
        Ok,
        GameNotFound,
        GameClosed,
        GameIsFull,
        GameIdAlreadyExists,
        ConnectionRefused,
        DisconnectedByPluginLogic,
    }

    public struct PlayerRef : IEquatable<PlayerRef>
    {
        // Fusion 1 numbers players from 0; -1 is no player. The host takes the last id of the session.
        internal static PlayerRef None => new PlayerRef(-1);

        public int PlayerId { get; }

        public bool IsValid => PlayerId >= 0;

        internal PlayerRef(int playerId)
        {
            PlayerId = playerId;
        }

        public bool Equals(PlayerRef other) => PlayerId == other.PlayerId;

        public override bool Equals(object obj) => obj is PlayerRef other && Equals(other);

        public override int GetHashCode() => PlayerId;

        public static bool operator ==(PlayerRef a, PlayerRef b) => a.PlayerId == b.PlayerId;

        public static bool operator !=(PlayerRef a, PlayerRef b) => a.PlayerId != b.PlayerId;

        public override string ToString() => IsValid ? $"[Player:{PlayerId}]" : "[Player:None]";
    }

    public class SessionProperty
    {
        private readonly object value;

        internal SessionProperty(object value)
        {
            this.value = value;
        }

        internal object Value => value;

        public bool IsInt => value is int;

        public bool IsString => value is string;

        public static implicit operator SessionProperty(int value) => new SessionProperty(value);

        public static implicit operator SessionProperty(string value) => new SessionProperty(value);

        public static implicit operator int(SessionProperty property) => (int)property.value;

        public static implicit operator string(SessionProperty property) => (string)property.value;

        public override string ToString() => value?.ToString();
    }

    public class StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public Dictionary<string, SessionProperty> SessionProperties;
        public int? PlayerCount;
        public string CustomLobbyName;
        public bool DisableClientSessionCreation;
    }

    public class StartGameResult
    {
        public ShutdownReason ShutdownReason { get; }

        public bool Ok => ShutdownReason == ShutdownReason.Ok;

        internal StartGameResult(ShutdownReason shutdownReason)
        {
            ShutdownReason = shutdownReason;
        }
    }

    /// <summary>
    /// This struct is empty, so it can carry no input, unlike Fusion's NetworkInput, which is
    /// filled with Set in OnInput and read back by the simulation.
    /// </summary>
    public struct NetworkInput
    {
    }

    public struct SimulationMessagePtr
    {
    }

    public class HostMigrationToken
    {
    }

    public static class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest
        {
            /// <summary>
            /// Only Accept is offered here, and it just sets Accepted; Fusion's ConnectRequest also
            /// has Refuse.
            /// </summary>
            internal bool Accepted { get; private set; }

            public void Accept()
            {
                Accepted = true;
            }
        }
    }

    public interface INetworkRunnerCallbacks
    {
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnConnectedToServer(NetworkRunner runner);
        void OnDisconnectedFromServer(NetworkRunner runner);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }
}
