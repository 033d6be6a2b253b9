/*
 * Connects the game to online sessions through a Fusion NetworkRunner. The quick-game,
 * host-private and join-by-code entry points each set the Photon region and create a runner, then
 * start a Fusion game as host or client. On success, BecomeConnectedAsync waits until CurrentState
 * has been assigned, stores the lobby code and region in PlayerPrefs, and copies the host's
 * session properties into GameSessionConfiguration. The class is also the runner's callback
 * receiver: it hands session lists to a polling task, spawns the select-screen state for the host,
 * and forwards joins, leaves and disconnects to CurrentState. Disconnect, also run on shutdown,
 * drops the runner and reloads local settings.
 */
using Fusion;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Sor2NewEra.Netplay
{
	public class NetplayBehaviour : MonoBehaviour, INetworkRunnerCallbacks
	{
		/// <summary>
		/// Length of generated codes; JoinGameByCode treats any longer code as a shared-lobby
		/// session name.
		/// </summary>
		public const int LobyCodeLength = 4;
		private const string LobbyName = "New Era";
		/// <summary>
		/// Keys of the custom session properties that the host publishes and that EnterQuickGame
		/// and BecomeConnectedAsync read back.
		/// </summary>
		private const string VersionKey = "V";
		private const string GameModeKey = "M";
		private const string GameDifficultyKey = "D";
		private const string GameFluidKey = "F";
		private const string GameFriendlyFireKey = "FF";
		private const string IsPublicKey = "P";
		/// <summary>
		/// PlayerPrefs keys under which the last lobby code and region persist between runs.
		/// </summary>
		private const string LastCodePrefsKey = "LastNetplayCode";
		private const string LastRegionPrefsKey = "LastNetplayRegion";

		/// <summary>
		/// Assigned in Awake, so it refers to the most recently awoken instance.
		/// </summary>
		public static NetplayBehaviour Instance { get; private set; }
		public AChatNetworkBehaviour CurrentState { get; set; }
		/// <summary>
		/// Falls back to 0 when no runner exists.
		/// </summary>
		public int LocalPlayerId => runner != null ? GetGamePlayerId(runner.LocalPlayer) : 0;
		public string Region => runner.SessionInfo.Region;
		public bool IsInGameState => CurrentState is GameNetworkBehaviour;

		[SerializeField]
		private SelectScreenNetworkBehaviour selectScreenNetworkPrefab;
		[SerializeField]
		private GameNetworkBehaviour gameNetworkPrefab;

		/// <summary>
		/// Maps a Fusion PlayerId to a game slot, and a negative id gives 0. Otherwise the id is
		/// shifted by one and wrapped by the player count. With a count of 4, PlayerId 3 gives 0
		/// and PlayerId 0 gives 1.
		/// </summary>
		static public int GetGamePlayerId(PlayerRef playerRef)
		{
			return playerRef.PlayerId < 0 ? 0 : (playerRef.PlayerId + 1) % Gameplay.Players.Count;
		}

		/// <summary>
		/// Rebuilt on every access, so it reflects the current configuration. GameFluidKey carries
		/// the classic-lag flag in Classic mode and the smooth-controls flag otherwise. It differs
		/// from the private set only in IsPublicKey.
		/// </summary>
		private Dictionary<string, SessionProperty> PublicSessionProperties => new() {
			{ VersionKey, GameSessionConfiguration.ApplicationMajorMinor },
			{ GameModeKey, (int)GameSessionConfiguration.gameMode },
			{ GameDifficultyKey, GameSessionConfiguration.difficulty },
			{ GameFriendlyFireKey, GameSessionConfiguration.HasFriendlyDamage ? 1 : 0 },
			{ GameFluidKey, ((Gameplay.GameMode)GameSessionConfiguration.gameMode == Gameplay.GameMode.Classic ? GameSessionConfiguration.EmulateClassicLag : GameSessionConfiguration.UseSmoothControls) ? 1 : 0 },
			{ IsPublicKey, 1 },
		};

		private Dictionary<string, SessionProperty> PrivateSessionProperties => new() {
			{ VersionKey, GameSessionConfiguration.ApplicationMajorMinor },
			{ GameModeKey, (int)GameSessionConfiguration.gameMode },
			{ GameDifficultyKey, GameSessionConfiguration.difficulty },
			{ GameFriendlyFireKey, GameSessionConfiguration.HasFriendlyDamage ? 1 : 0 },
			{ GameFluidKey, ((Gameplay.GameMode)GameSessionConfiguration.gameMode == Gameplay.GameMode.Classic ? GameSessionConfiguration.EmulateClassicLag : GameSessionConfiguration.UseSmoothControls) ? 1 : 0 },
			{ IsPublicKey, 0 },
		};

		/// <summary>
		/// Null whenever no session is being set up or running; Disconnect clears it.
		/// </summary>
		private NetworkRunner runner;
		/// <summary>
		/// Hand-off slot filled by OnSessionListUpdated and emptied by ReceiveSessionsListAsync
		/// once read.
		/// </summary>
		private List<SessionInfo> sessionList;
		/// <summary>
		/// Kept only in memory, so after a restart it is false and a stored code is not reused.
		/// </summary>
		private bool lastCodeWasAsAHost;

		public bool IsConnected => runner != null && CurrentState != null;

		public bool IsHost => runner != null && (runner.IsServer || runner.IsSharedModeMasterClient);

		public bool IsPublic => runner != null && (int)runner.SessionInfo.Properties[IsPublicKey] == 1;

		public string LobbyCode => runner.SessionInfo.Name;

		public string LastLobbyCode
		{
			// Returns null when no code has been stored.
			get => PlayerPrefs.GetString(LastCodePrefsKey, null);
			set
			{
				PlayerPrefs.SetString(LastCodePrefsKey, value);
				// Records whether this peer was hosting when the code was saved;
				// GetRandomSessionName reuses the code only in that case.
				lastCodeWasAsAHost = IsHost;
			}
		}

		public string LastLobbyRegion
		{
			get => PlayerPrefs.GetString(LastRegionPrefsKey, null);
			set => PlayerPrefs.SetString(LastRegionPrefsKey, value);
		}

		void Awake()
		{
			Instance = this;
		}

		public async Task<bool> EnterQuickGameLobby()
		{
			// An empty fixed region lets Photon pick the best region.
			PhotonAppSettings.Instance.AppSettings.FixedRegion = "";
			Initialize();
			return await EnterQuickGame();
		}

		public async Task<bool> HostPrivateLobby()
		{
			PhotonAppSettings.Instance.AppSettings.FixedRegion = "";
			Initialize();
			return await HostPrivateGame();
		}

		public async Task<bool> JoinPrivateLobby(string code, string region)
		{
			// A null region is treated as empty, letting Photon choose.
			PhotonAppSettings.Instance.AppSettings.FixedRegion = region ?? "";
			Initialize();
			return await JoinGameByCode(code);
		}

		private void Initialize()
		{
			// IsConnected also requires CurrentState, so a runner that exists without a state is
			// replaced by a new one.
			if(IsConnected)
			{
				return;
			}
			var container = new GameObject("NetworkRunner");
			container.transform.SetParent(transform);
			runner = container.AddComponent<NetworkRunner>();
			// Registers this object so the runner's callbacks below, such as OnSessionListUpdated,
			// reach it.
			runner.AddCallbacks(this);
			ErrorDisplayBehaviour.LogMessage("Connecting...");
		}

		public void Disconnect()
		{
			// Restores the local settings that BecomeConnectedAsync overwrote with the host's
			// session properties.
			Gameplay.GameSessionConfiguration.LoadFromPlayerPrefs();
			if (CurrentState != null)
			{
				CurrentState = null;
			}
			if (runner == null)
			{
				return;
			}
			runner.Shutdown(true, ShutdownReason.Ok, false);
			runner = null;
		}

		private async Task<bool> EnterQuickGame()
		{
			// Joining the custom lobby makes the runner deliver session lists through
			// OnSessionListUpdated.
			var result = await runner.JoinSessionLobby(SessionLobby.Custom, LobbyName);
			if (!result.Ok)
			{
				ErrorDisplayBehaviour.LogError("Unable to enter lobby: " + result.ShutdownReason);
				return false;
			}
			var availableSessions = await ReceiveSessionsListAsync();
			bool enteredASession = false;
			// Joins the first session marked public whose version string equals this build's
			// exactly; a failed join moves on to the next candidate.
			foreach (var session in availableSessions)
			{
				if (session.Properties.TryGetValue(IsPublicKey, out var isPublic)
					&& isPublic.IsInt && (int)isPublic == 1
					&& session.Properties.TryGetValue(VersionKey, out var sessionVersion)
					&& sessionVersion.IsString && (string)sessionVersion == GameSessionConfiguration.ApplicationMajorMinor)
				{
					result = await runner.StartGame(new StartGameArgs()
					{
						GameMode = Fusion.GameMode.Client,
						SessionName = session.Name
					});
					if (result.Ok)
					{
						enteredASession = true;
						break;
					}
				}
			}
			// If no session could be joined, this peer hosts a new public session listed in the
			// same custom lobby.
			if (!enteredASession)
			{
				result = await runner.StartGame(new StartGameArgs()
				{
					GameMode = Fusion.GameMode.Host,
					SessionProperties = PublicSessionProperties,
					PlayerCount = Gameplay.Players.Count,
					SessionName = GetRandomSessionName(),
					CustomLobbyName = LobbyName
				});
				if (!result.Ok)
				{
					return false;
				}
			}
			await BecomeConnectedAsync();
			return true;
		}

		private async Task<List<SessionInfo>> ReceiveSessionsListAsync()
		{
			// Polls every 100 ms with no timeout. Clearing the field means each later call waits
			// for a fresh update.
			while (sessionList == null)
			{
				await Task.Delay(100);
			}
			var res = sessionList;
			sessionList = null;
			return res;
		}

		private async Task BecomeConnectedAsync()
		{
			// CurrentState is assigned only once the network state object exists, so this polls
			// every 100 ms until then.
			while (!IsConnected)
			{
				await Task.Delay(100);
			}
			LastLobbyCode = LobbyCode;
			LastLobbyRegion = Region;
			// Each host property is applied only when present, and otherwise the local value
			// stays.
			if (runner.SessionInfo.Properties.TryGetValue(GameModeKey, out var gameMode))
			{
				GameSessionConfiguration.gameMode = (Gameplay.GameMode)(int)gameMode;
			}
			if (runner.SessionInfo.Properties.TryGetValue(GameDifficultyKey, out var gameDifficulty))
			{
				GameSessionConfiguration.difficulty = (int)gameDifficulty;
			}
			if (runner.SessionInfo.Properties.TryGetValue(GameFriendlyFireKey, out var hasFriendlyFire))
			{
				GameSessionConfiguration.hasFriendlyDamage = (int)hasFriendlyFire == 1;
			}
			if (runner.SessionInfo.Properties.TryGetValue(GameFluidKey, out var fluidControls))
			{
				// Uses the game mode applied just above to decide which flag GameFluidKey carries,
				// matching how the host built it.
				if((int)GameSessionConfiguration.gameMode == (int)Gameplay.GameMode.Classic)
				{
					GameSessionConfiguration.emulateClassicLag = (int)fluidControls == 1;
				}
				else
				{
					GameSessionConfiguration.useSmoothControls = (int)fluidControls == 1;
				}
			}
		}

		private string GetRandomSessionName()
		{
			// Reuses the stored code when it was saved while hosting, so a returning host gets the
			// same code.
			if(lastCodeWasAsAHost && LastLobbyCode is string lastLobyCode)
			{
				return lastLobyCode;
			}
			var sb = new StringBuilder();
			for (int i = 0; i < LobyCodeLength; i++)
			{
				// Each character is a digit 1 to 9 with 35% chance and otherwise an uppercase
				// letter. The integer Range upper bound is exclusive, so 'Z' + 1 includes Z and 10
				// excludes it, and 0 never appears. A possible result is "K3BQ".
				if (UnityEngine.Random.value < 0.35f)
				{
					sb.Append(UnityEngine.Random.Range(1, 10));
				}
				else
				{
					sb.Append((char)UnityEngine.Random.Range('A', 'Z' + 1));
				}
			}
			return sb.ToString();
		}

		private async Task<bool> HostPrivateGame()
		{
			// Makes up to three attempts, retrying only when the name is already taken. When a
			// stored host code is reused, every attempt asks for that same name.
			for (int attempt = 0; attempt < 3; attempt++)
			{
				var result = await runner.StartGame(new StartGameArgs()
				{
					GameMode = Fusion.GameMode.Host,
					SessionProperties = PrivateSessionProperties,
					SessionName = GetRandomSessionName(),
					CustomLobbyName = LobbyName,
					PlayerCount = Gameplay.Players.Count,
				});
				if (result.Ok)
				{
					await BecomeConnectedAsync();
					return true;
				}
				if (result.ShutdownReason != ShutdownReason.GameIdAlreadyExists)
				{
					return false;
				}
			}
			return false;
		}

		internal void SwitchToPrivate()
		{
			if (!IsPublic)
			{
				return;
			}
			// Republishes the properties with IsPublicKey set to 0, so EnterQuickGame searches
			// skip this session.
			runner.SessionInfo.UpdateCustomProperties(PrivateSessionProperties);
		}

		private async Task<bool> JoinGameByCode(string code)
		{
			StartGameResult result;
			// Codes longer than the generated length first join the shared lobby before the
			// session is started.
			if (code.Length > LobyCodeLength)
			{
				result = await runner.JoinSessionLobby(SessionLobby.Shared);
				if (!result.Ok)
				{
					ErrorDisplayBehaviour.LogError("Unable to enter shared  '" + code + "': " + result.ShutdownReason);
					return false;
				}
			}
			// Client session creation is disabled, so an unknown code makes StartGame fail instead
			// of opening an empty session.
			result = await runner.StartGame(new StartGameArgs()
			{
				GameMode = Fusion.GameMode.Client,
				SessionName = code,
				CustomLobbyName = LobbyName,
				DisableClientSessionCreation = true
			});
			if (!result.Ok)
			{
				ErrorDisplayBehaviour.LogError("Unable to join '" + code + "': " + result.ShutdownReason);
				return false;
			}
			// The host's version is checked after joining, and a mismatch disconnects before any
			// state is adopted.
			var hostVersion = (string)runner.SessionInfo.Properties[VersionKey];
			var thisVersion = GameSessionConfiguration.ApplicationMajorMinor;
			if(!GameSessionConfiguration.AreVersionsCompatible(hostVersion, thisVersion))
			{
				ErrorDisplayBehaviour.LogError("Versions mismatch. Host: " + hostVersion + ", yours: " + thisVersion);
				Disconnect();
				return false;
			}
			await BecomeConnectedAsync();
			return true;
		}

		public int GetPlayerRtt(int playerId)
		{
			// Scans active players for the one mapping to the slot and converts the runner's RTT
			// from seconds to milliseconds; -1 means no player holds that slot.
			foreach(var player in runner.ActivePlayers)
			{
				if(GetGamePlayerId(player) == playerId)
				{
					return (int)(runner.GetPlayerRtt(player) * 1000);
				}
			}
			return -1;
		}

		public void DespawnCurrentState()
		{
			if (CurrentState != null)
			{
				CurrentState.Despawn(runner);
				CurrentState = null;
			}
		}

		private void SetupSelectScreenNetworkState()
		{
			Debug.Log("Spawning select screen network state");
			runner.Spawn(selectScreenNetworkPrefab);
		}

		public void SpawnGameNetworkState()
		{
			Debug.Log("Spawning game network state");
			runner.Spawn(gameNetworkPrefab);
		}

		public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
		{
			Debug.Log($"Player connected: {GetGamePlayerId(player)}");
			// Only the host spawns the select-screen state, and only while no state exists.
			if(CurrentState == null && IsHost)
			{
				SetupSelectScreenNetworkState();
			}
			// The state object may not be assigned yet on this frame, so the join is forwarded
			// once it is.
			StartCoroutine(WaitForCurrentState(() =>
			{
				CurrentState.OnPlayerJoined(player);
			}));
		}

		IEnumerator WaitForCurrentState(Action action)
		{
			// The do-while waits at least one frame before checking, then runs the action once.
			do
			{
				yield return null;
			} while (CurrentState == null);
			action();
		}

		public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
		{
			// Shown to players as slot number plus one.
			ErrorDisplayBehaviour.LogError($"Player {GetGamePlayerId(player)+1} dropped.");
			CurrentState?.OnPlayerLeft(player);
		}

		public void OnInput(NetworkRunner runner, NetworkInput input)
		{
		}

		public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
		{
		}

		public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
		{
			// A normal shutdown is only logged, and any other reason is shown as an error.
			if (shutdownReason == ShutdownReason.Ok)
			{
				Debug.Log($"Connection shut down: {shutdownReason}");
			}
			else
			{
				ErrorDisplayBehaviour.LogError($"Connection shut down: {shutdownReason}");
			}
			// Clears the state and runner and reloads local settings whatever the reason.
			Disconnect();
		}

		public void OnConnectedToServer(NetworkRunner runner)
		{
			Debug.Log("Connected to server");
		}

		public void OnDisconnectedFromServer(NetworkRunner runner)
		{
			ErrorDisplayBehaviour.LogError("Lost connection to host");
			CurrentState?.OnDisconnect();
		}

		public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
		{
			// Accepts every connection request without inspecting the token.
			request.Accept();
		}

		public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason)
		{
			ErrorDisplayBehaviour.LogError($"Failed to connect: {reason}");
		}

		public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
		{
			Debug.LogError("OnUserSimulationMessage not supposed to be called");
		}

		public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
		{
			// Stored for ReceiveSessionsListAsync to pick up on its next poll.
			this.sessionList = sessionList;
		}

		public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
		{
			Debug.LogError("OnCustomAuthenticationResponse not supposed to be called");
		}

		public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken)
		{
			Debug.Log($"Host migration");
		}

		public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data)
		{
			Debug.Log($"Received relyable data from player {player}, size: {data.Count}");
		}

		public void OnSceneLoadDone(NetworkRunner runner)
		{
			Debug.LogError("OnSceneLoadDone not supposed to be called");
		}

		public void OnSceneLoadStart(NetworkRunner runner)
		{
			Debug.LogError("OnSceneLoadStart not supposed to be called");
		}
	}
}
