// Stands in for Photon Fusion 1.x's SessionInfo: one session (a Photon room) kept in this process, seen alike by
// its host, its clients and the lobby lists.
using System.Collections.Generic;

namespace Fusion
{
    public class SessionInfo
    {
        private bool isOpen = true;

        public string Name { get; }

        public string Region { get; }

        public IReadOnlyDictionary<string, SessionProperty> Properties { get; private set; }

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                lock (NetworkRunner.Sessions)
                {
                    isOpen = value;
                    NetworkRunner.UpdateLobby(Lobby, Region);
                }
            }
        }

        internal string Lobby { get; }

        internal int MaxPlayers { get; }

        // The runners in the session, the host first.
        internal List<NetworkRunner> Runners { get; } = new List<NetworkRunner>();

        // The host's copies of the spawned objects, handed to a client that joins later.
        internal List<NetworkObject> Objects { get; } = new List<NetworkObject>();

        internal int LastObjectId;

        internal bool IsListed => isOpen && Runners.Count < MaxPlayers;

        internal SessionInfo(string name, string region, string lobby, int maxPlayers, Dictionary<string, SessionProperty> properties)
        {
            Name = name;
            Region = region;
            Lobby = lobby;
            MaxPlayers = maxPlayers;
            Properties = new Dictionary<string, SessionProperty>(properties ?? new Dictionary<string, SessionProperty>());
        }

        public void UpdateCustomProperties(Dictionary<string, SessionProperty> customProperties)
        {
            lock (NetworkRunner.Sessions)
            {
                // Given keys are added or replaced, the others are kept, as Photon merges room properties.
                var merged = new Dictionary<string, SessionProperty>(Properties);
                foreach (var property in customProperties)
                {
                    merged[property.Key] = property.Value;
                }
                Properties = merged;
                NetworkRunner.UpdateLobby(Lobby, Region);
            }
        }
    }
}
