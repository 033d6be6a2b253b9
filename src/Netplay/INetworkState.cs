/*
 * Reacts to Fusion players joining or leaving, disconnection, and despawning on a runner.
 */
using Fusion;

namespace Sor2NewEra.Netplay
{
    public interface INetworkState
    {
        void OnPlayerJoined(PlayerRef player);
        
        void OnPlayerLeft(PlayerRef player);

        void OnDisconnect();

        void Despawn(NetworkRunner runner);
    }
}
