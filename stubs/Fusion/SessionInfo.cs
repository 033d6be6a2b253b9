// Stands in for Photon Fusion 1.x's SessionInfo: one session (a Photon room) as its host, its clients and the lobby
// lists see it. The cloud stand-in keeps the session; what the host changes in its own copy is sent there.
using System.Collections.Generic;
using System.Linq;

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
                isOpen = value;
                Host?.Send(Op.Session, ToValues());
            }
        }

        internal string Lobby { get; }

        internal int MaxPlayers { get; }

        // Fusion 1 gives the host the last player id of the session.
        internal PlayerRef HostPlayer => new PlayerRef(MaxPlayers - 1);

        // The host's runner, in the host's own copy.
        internal NetworkRunner Host;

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
            // Given keys are added or replaced, the others are kept, as Photon merges room properties.
            var merged = new Dictionary<string, SessionProperty>(Properties);
            foreach (var property in customProperties)
            {
                merged[property.Key] = property.Value;
            }
            Properties = merged;
            Host?.Send(Op.Session, ToValues());
        }

        internal object[] ToValues() => new object[] { Name, Region, Lobby, MaxPlayers, isOpen,
            Properties.SelectMany(p => new[] { p.Key, p.Value.Value }).ToArray() };

        internal static SessionInfo FromValues(object[] values)
        {
            var pairs = (object[])values[5];
            var properties = new Dictionary<string, SessionProperty>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                properties[(string)pairs[i]] = new SessionProperty(pairs[i + 1]);
            }
            return new SessionInfo((string)values[0], (string)values[1], (string)values[2], (int)values[3], properties) { isOpen = (bool)values[4] };
        }
    }
}
