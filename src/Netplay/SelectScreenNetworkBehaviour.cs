/*
 * Relays character-select choices between networked players to the select screen UI. On spawn it
 * replaces the current netplay state and attaches itself under the runner. Each player broadcasts
 * its character, palette and ready changes through RPCs to all peers. When the host receives a
 * character choice from a remote player, it also sends that player the current choices of everyone
 * else through targeted RPCs. Finally the host broadcasts serialized session data, which every
 * peer loads before the UI is told all players are ready, and the host then closes the session.
 */
using Fusion;
using Sor2NewEra.Gameplay;
using System.IO;
using UnityEngine.Scripting;

namespace Sor2NewEra.Netplay
{
    public class SelectScreenNetworkBehaviour : AChatNetworkBehaviour
    {
        /// <summary>
        /// Assigned at runtime rather than serialized; the client methods forward to it only when
        /// it is non-null.
        /// </summary>
        [System.NonSerialized]
        public RomSelectScreenUIBehaviour selectScreenUI;

        public override void Spawned()
        {
            // The previous state object is despawned before this one registers, so only one
            // netplay state is current at a time.
            NetplayBehaviour.Instance.DespawnCurrentState();
            transform.SetParent(Runner.gameObject.transform);
            NetplayBehaviour.Instance.CurrentState = this;
        }

        public override void OnPlayerJoined(PlayerRef player) { }

        public override void OnPlayerLeft(PlayerRef player)
        {
            selectScreenUI.OnPlayerLeft(NetplayBehaviour.GetGamePlayerId(player));
        }

        public override void OnDisconnect()
        {
            selectScreenUI.OnBack(pressed: true, secondPassage: false);
        }

        // Called when you are the host and a new thing has been selected by a player
        private void AnnounceAllOtherPlayersIfServer(PlayerRef player)
        {
            // Selections from the host itself need no catch-up, and only the host holds the
            // authoritative state to send.
            if (player == Runner.LocalPlayer) return;
            if (!NetplayBehaviour.Instance.IsHost) return;

            // With players A, B and C, when B picks a character the host sends B the character,
            // palette and ready state of A and C, but never B's own. This runs on every character
            // choice, not on palette or ready changes.
            foreach (PlayerRef p in Runner.ActivePlayers)
            {
                if (p== player) continue;

                int gamePlayerId = NetplayBehaviour.GetGamePlayerId(p);
                RPC_TargettedPlayerCharacterSelection(player, gamePlayerId, GameSessionConfiguration.playersId[gamePlayerId]);
                RPC_TargettedPlayerPaletteSelection(player, gamePlayerId, GameSessionConfiguration.playersPaletteId[gamePlayerId]);
                RPC_TargettedPlayerSetReady(player, gamePlayerId, selectScreenUI.IsPlayersReady(gamePlayerId));
            }
        }

        #region RPCs
        // RPCs allowed only for the host to send to a specific player
        [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
        public void RPC_TargettedPlayerCharacterSelection([RpcTarget] PlayerRef _, int playerId, int selectedCharacterId)
            => OnPlayerCharacterSelected(playerId, selectedCharacterId, ignoreSound: true);

        /// <summary>
        /// The [RpcTarget] argument delivers the call only to that player, and ignoreSound keeps
        /// the synced state from playing selection sounds.
        /// </summary>
        [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
        public void RPC_TargettedPlayerPaletteSelection([RpcTarget] PlayerRef _, int playerId, int selectedPaletteId)
            => OnPlayerPaletteSelected(playerId, selectedPaletteId, ignoreSound: true);

        [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
        public void RPC_TargettedPlayerSetReady([RpcTarget] PlayerRef _, int playerId, bool isReady)
            => OnPlayerSetReady(playerId, isReady, ignoreSound: true);

        // RPCs any player may send
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_PlayerControlsLayoutSelection(int playerId, bool useAdvancedControls)
        {
            // An out-of-range id from a peer is ignored; because the target is the state
            // authority, only the host's array is updated.
            if (playerId < 0 || playerId >= GameSessionConfiguration.playersUseAdvancedControls.Length) return;
            GameSessionConfiguration.playersUseAdvancedControls[playerId] = useAdvancedControls;
        }

        /// <summary>
        /// SourceIsHostPlayer makes info.Source the host's own PlayerRef when the host calls, so
        /// its choice maps to its game player slot.
        /// </summary>
        [Rpc(RpcSources.All, RpcTargets.All, HostMode = RpcHostMode.SourceIsHostPlayer)]
        public void RPC_PlayerCharacterSelection(int selectedCharacterId, RpcInfo info = default)
        {
            int playerId = NetplayBehaviour.GetGamePlayerId(info.Source);
            // The catch-up messages go to the sender before the choice is applied locally; passing
            // false lets the selection sound play.
            AnnounceAllOtherPlayersIfServer(info.Source);
            OnPlayerCharacterSelected(playerId, selectedCharacterId, false);
        }

        [Rpc(RpcSources.All, RpcTargets.All, HostMode = RpcHostMode.SourceIsHostPlayer)]
        public void RPC_PlayerPaletteSelection(int selectedPaletteId, RpcInfo info = default)
        {
            int playerId = NetplayBehaviour.GetGamePlayerId(info.Source);
            OnPlayerPaletteSelected(playerId, selectedPaletteId, false);
        }

        [Rpc(RpcSources.All, RpcTargets.All, HostMode = RpcHostMode.SourceIsHostPlayer)]
        public void RPC_PlayerSetReady(bool isReady, RpcInfo info = default)
        {
            int playerId = NetplayBehaviour.GetGamePlayerId(info.Source);
            OnPlayerSetReady(playerId, isReady, false);
        }

        // Called by the host when all players are ready to play and the game is allowed to start
        [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
        public void RPC_AllPlayersReady(byte[] sessionData)
        {
            // The session configuration is replaced from the host's bytes before the UI reacts, so
            // every peer starts from the same settings.
            GameSessionConfiguration.Read(new BinaryReader(new MemoryStream(sessionData)), false, true, true);

            selectScreenUI?.OnAllPlayersReady();

            if (NetplayBehaviour.Instance.IsHost)
            {
                // Closing the session stops new players from joining once the match is set.
                Runner.SessionInfo.IsOpen = false;
                NetplayBehaviour.Instance.SwitchToPrivate();
            }
        }
        #endregion

        #region Client Methods
        public void OnPlayerCharacterSelected(int playerId, int selectedCharacterId, bool ignoreSound = false)
        {
            selectScreenUI?.OnPlayerCharacterSelected(playerId, selectedCharacterId, ignoreSound);
        }

        public void OnPlayerPaletteSelected(int playerId, int selectedPaletteId, bool ignoreSound = false)
        {
            selectScreenUI?.OnPlayerPaletteSelected(playerId, selectedPaletteId, ignoreSound);
        }

        public void OnPlayerSetReady(int playerId, bool isReady, bool ignoreSound = false)
        {
            selectScreenUI?.OnPlayerSetReady(playerId, isReady, ignoreSound);
        }
        #endregion
    }
}
