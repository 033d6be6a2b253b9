using Fusion;

namespace Sor2NewEra.Netplay
{
    public partial class GameNetworkBehaviour
    {
        /// <summary>
        /// The frame every peer holds its game at while a player is not ready; -1 once all are
        /// ready. Set by the host and shared with every copy.
        /// </summary>
        [Networked(OnChanged = nameof(OnPauseFrameChanged))]
        public int PauseFrame { get; set; }
    }
}
