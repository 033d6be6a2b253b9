using System;

using Fusion;

using Sor2NewEra.Menu;

namespace Sor2NewEra.Netplay
{
	/// <summary>
	/// A networked chat behaviour to manage a multiplayer chat room.
	/// </summary>
	public abstract class AChatNetworkBehaviour : NetworkBehaviour, INetworkState
	{
		/// <summary>
		/// Despawns the chat behaviour if it is not needed any longer.
		/// </summary>
		/// <param name="runner">Runner to despawn the component.</param>
		public void Despawn(NetworkRunner runner)
		{
			runner.Despawn(this.Object);
		}

		public abstract void OnDisconnect();

		public abstract void OnPlayerJoined(PlayerRef player);

		public abstract void OnPlayerLeft(PlayerRef player);

		/// <summary>
		/// Any client may send and all receive; in host mode a message from the host is reported
		/// with the host player as its source.
		/// </summary>
		[Rpc(RpcSources.All, RpcTargets.All, HostMode = RpcHostMode.SourceIsHostPlayer)]
		public void RPC_ChatMessage(string message, RpcInfo info = default)
		{
			// Identify the player who sent the message
			int playerId = NetplayBehaviour.GetGamePlayerId(info.Source);

			// The message is handed over without filtering, so ChatMonoBehaviour.Instance must
			// exist on every client.
			ChatMonoBehaviour.Instance.OnNewChatMessage(playerId, message);
		}
	}
}
