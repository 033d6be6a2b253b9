/*
 * Runs the networked side of a game session over Fusion, keeping each peer's frame-stepped
 * simulation in step with the host's. The host sends its frame number on a timer, and each client
 * turns it into a frame delay that both sides average. The host also sends a state hash for a past
 * frame, and a client whose hash differs asks for a full resync. Resyncs and late joins load a
 * serialized snapshot of session configuration and game state. Player readiness drives PauseFrame,
 * which is -1 while everyone is ready; each change shows a waiting message and holds the game at
 * that frame after a one-second delay.
 */
using System.Collections;
using System.IO;
using Fusion;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.Scripting;

namespace Sor2NewEra.Netplay
{
    public partial class GameNetworkBehaviour : AChatNetworkBehaviour
    {
        /// <summary>
        /// Checksums are taken at multiples of this many frames, one block behind the host's
        /// current frame: at frame 500, 500/180*180 = 360, minus 180 gives frame 180.
        /// </summary>
        private const int FramesInThePastForResyncChecks = 180;

        /// <summary>
        /// Backing value for PauseFrame: -1 means every player is ready, and any other value is the
        /// frame the game is held at.
        /// </summary>
        [SerializeField]
        [DefaultForProperty(nameof(PauseFrame), 0, 1)]
        private int _PauseFrame;

        /// <summary>
        /// Indexed by game player id and set only through RPC_OnPlayerReady and OnPlayerLeft.
        /// </summary>
        private bool[] playersReady =new bool[Players.Count];

        /// <summary>
        /// Extra frames added to the ahead/behind distance; every new delay sample resets it to
        /// zero.
        /// </summary>
        private int framesCompensation;
        private Coroutine framesDelayCalculator;
        /// <summary>
        /// Last frame that was hash-checked or loaded from a snapshot; the checksum routine only
        /// checks frames after it.
        /// </summary>
        private int lastSyncFrame;
        private Coroutine checksumSyncRoutine;
        /// <summary>
        /// Pending delayed pause effect, or null once it has run; this is what holds
        /// IsWaitingPlayers false during the first second after a pause change.
        /// </summary>
        private Coroutine delayedPauseEffect;

        public bool AllPlayersReady => PauseFrame == -1;

        public float AverageDelayedFrames { get; private set; }

        public bool IsWaitingPlayers => !AllPlayersReady && delayedPauseEffect == null;

        /// <summary>
        /// Exponential moving average that gives the new sample a weight of 0.25; an average of 8
        /// and a sample of 4 give 6 + 1 = 7. A zero average counts as having no sample, so the next
        /// sample replaces it outright.
        /// </summary>
        public void ReportFramesDelay(int framesDelay)
        {
            if (AverageDelayedFrames == 0)
            {
                AverageDelayedFrames = framesDelay;
            }
            else
            {
                AverageDelayedFrames = AverageDelayedFrames * 0.75f + framesDelay * 0.25f;
            }
            framesCompensation = 0;
        }

        private void SetPauseFrame(int pauseFrame)
        {
            PauseFrame = pauseFrame;
        }

        public void OnFrameCompensation(int ammount)
        {
            framesCompensation += ammount;
        }

        private void StopFrameDelayCalculator()
        {
            StopCoroutineIfNotNull(ref framesDelayCalculator);
        }

        private void StopChecksumSyncRoutine()
        {
            StopCoroutineIfNotNull(ref checksumSyncRoutine);
        }

        /// <summary>
        /// Nulls the field through the ref parameter, so calling this again, or starting a new
        /// routine later, is harmless.
        /// </summary>
        private void StopCoroutineIfNotNull(ref Coroutine routine)
        {
            if (routine == null)
                return;

            StopCoroutine(routine);
            routine = null;
        }

        /// <summary>
        /// Stops both host routines first, then pauses at currentFrame if any occupied slot
        /// (playersId not -1) is not ready. The routines restart only when the game moves from
        /// paused to all-ready.
        /// </summary>
        private void CheckAllPlayersReady(int currentFrame)
        {
            StopFrameDelayCalculator();
            StopChecksumSyncRoutine();
            for (var i = 0; i < playersReady.Length; i++)
            {
                if (GameSessionConfiguration.playersId[i] == -1 || playersReady[i])
                    continue;

                SetPauseFrame(currentFrame);
                return;
            }
            if (!AllPlayersReady)
            {
                PauseFrame = -1;
                //Start frame delay routine
                framesDelayCalculator = StartCoroutine(CalculateFrameDelayEnumerator());
                //Start checksum sync routine
                checksumSyncRoutine = StartCoroutine(ControlChecksumEnumerator());
            }
        }

        /// <summary>
        /// Only useful on the host: the loop ends as soon as this peer is not the connected host or
        /// the game stops running. It sends ten quick reports 0.2 s apart, about two seconds'
        /// worth, then one every 0.5 s.
        /// </summary>
        private IEnumerator CalculateFrameDelayEnumerator()
        {
            yield return new WaitUntil(() => GameSessionBehavior.Instance != null && GameSessionBehavior.Instance.IsGameRunning);
            //Report some frames before start getting delay
            for (var i = 0; i < 10; i++)
            {
                yield return new WaitForSeconds(0.2f);
                if (!NetplayBehaviour.Instance.IsConnected || !NetplayBehaviour.Instance.IsHost || 
                    GameSessionBehavior.Instance == null || !GameSessionBehavior.Instance.IsGameRunning)
                    yield break;

                RPC_ReportGameFrame(GameSessionBehavior.Instance.CurrentFrame);
            }
            //Report frames continuously
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                if (!NetplayBehaviour.Instance.IsConnected || !NetplayBehaviour.Instance.IsHost ||
                    GameSessionBehavior.Instance == null || !GameSessionBehavior.Instance.IsGameRunning)
                    yield break;

                RPC_ReportGameFrame(GameSessionBehavior.Instance.CurrentFrame);
            }
        }

        /// <summary>
        /// Each pass waits until the aligned past frame moves beyond lastSyncFrame. With
        /// lastSyncFrame 180, frame 539 still gives 180 and keeps waiting; frame 540 gives 360, so
        /// frame 360's hash is sent to the clients.
        /// </summary>
        private IEnumerator ControlChecksumEnumerator()
        {
            yield return new WaitUntil(() => GameSessionBehavior.Instance != null && GameSessionBehavior.Instance.IsGameRunning);
            while (true)
            {
                var pastFrame = -1;
                yield return new WaitUntil(() =>
                {
                    // Returning false while no session exists or the game is halted keeps
                    // pastFrame unchanged and the wait pending.
                    if (GameSessionBehavior.Instance == null || !GameSessionBehavior.Instance.IsGameRunning)
                        return false;

                    pastFrame = GameSessionBehavior.Instance.CurrentFrame / FramesInThePastForResyncChecks * FramesInThePastForResyncChecks;
                    pastFrame -= FramesInThePastForResyncChecks;
                    return pastFrame > lastSyncFrame;
                });
                if (!NetplayBehaviour.Instance.IsConnected || !NetplayBehaviour.Instance.IsHost)
                    yield break;

                lastSyncFrame = pastFrame;
                var currentBasicHash = GameSessionBehavior.Instance.GetStateBasicHash(lastSyncFrame);
                RPC_CheckIfGameIsSynched(currentBasicHash, lastSyncFrame);
            }
        }

        /// <summary>
        /// Makes this instance the single current netplay state by despawning the previous one and
        /// parenting it under the runner's object.
        /// </summary>
        public override void Spawned()
        {
            NetplayBehaviour.Instance.DespawnCurrentState();
            transform.SetParent(Runner.gameObject.transform);
            NetplayBehaviour.Instance.CurrentState = this;
        }

        /// <summary>
        /// Host only, and only while the session is open. The new player gets a snapshot one frame
        /// later.
        /// </summary>
        public override void OnPlayerJoined(PlayerRef newPlayer)
        {
            if (!NetplayBehaviour.Instance.IsHost || !Runner.SessionInfo.IsOpen)
                return;

            //Sync state

            StartCoroutine(SendGameStateEnumerator(newPlayer));
            
            //Check if the room is full

            for (var i = 0; i < Players.Count; i++)
            {
                // The room closes only if every active player slot has a valid connected player
                // mapped to it; any active slot without one leaves the room open.
                if (!GameSessionBehavior.Instance.IsPlayerActive(i))
                    continue;

                //Check if the player is active without an input source
                var found = false;
                foreach (var player in Runner.ActivePlayers)
                {
                    if (!player.IsValid || NetplayBehaviour.GetGamePlayerId(player) != i)
                        continue;

                    found = true;
                    break;
                }
                if (!found)
                    return;
            }
            //Close the room if the room is full
            Runner.SessionInfo.IsOpen = false;
        }

        /// <summary>
        /// Hosts broadcast their own state directly; clients ask the host for it through an RPC.
        /// </summary>
        public void Resync(bool clearInput = false)
        {
            if (NetplayBehaviour.Instance.IsHost)
                StartCoroutine(SendGameStateToEveryoneEnumerator(clearInput));
            else
                StartCoroutine(DelayedRequestGameResyncEnumerator(clearInput));
        }

        private IEnumerator DelayedRequestGameResyncEnumerator(bool clearInput)
        {
            //Delay one frame to reduce RPC channel load
            yield return null;
            RPC_RequestGameResync(clearInput);
        }

        /// <summary>
        /// Players leaving an inactive slot are ignored. Clients only clear the ready flag, while
        /// the host also pauses everyone at its current frame and reopens the room.
        /// </summary>
        public override void OnPlayerLeft(PlayerRef player)
        {
            var playerId = NetplayBehaviour.GetGamePlayerId(player);
            if (!GameSessionBehavior.Instance.IsPlayerActive(playerId))
                return;

            playersReady[playerId] = false;
            if (NetplayBehaviour.Instance.IsHost)
            {
                //Wait the other player in assync
                SetPauseFrame(GameSessionBehavior.Instance.CurrentFrame);
                //Open the room for other players
                Runner.SessionInfo.IsOpen = true;
            }
        }

        public override void OnDisconnect()
        {
            //Quit the game
            GameSessionBehavior.Instance.ReturnToMainMenu();
        }

        /// <summary>
        /// The input is serialized to a byte array for the RPC, and the receiver rebuilds it with
        /// the InputEvent(BinaryReader) constructor.
        /// </summary>
        public void OnPlayerInput(int frame, InputEvent input)
        {
            var dataStream = new MemoryStream();
            var writer = new BinaryWriter(dataStream);
            input.Write(writer);
            RPC_OnPlayerInput(frame, dataStream.ToArray());
        }

        /// <summary>
        /// Subtracts three quarters of the round trip, converted to frames, from the averaged
        /// delay. For example, an RTT of 0.1 s at 60 steps per second gives 4.5 frames, and an
        /// average of 7 gives CeilToInt(2.5) = 3, plus framesCompensation. The result is 0 until a
        /// delay sample arrives.
        /// </summary>
        public int GetGameAheadOrBehindDistance()
        {
            if (AverageDelayedFrames == 0f)
                return 0;

            var pingFrames = (float)Runner.GetPlayerRtt(Runner.LocalPlayer) * 0.75f / Time.fixedDeltaTime;
            return Mathf.CeilToInt(AverageDelayedFrames - pingFrames) + framesCompensation;
        }

        private IEnumerator SendGameStateEnumerator(PlayerRef player)
        {
            yield return null;
            SendGameState(player);
        }

        /// <summary>
        /// Halts the simulation for one frame before capturing the state and resumes it one frame
        /// after sending.
        /// </summary>
        private IEnumerator SendGameStateToEveryoneEnumerator(bool clearInput)
        {
            //Pause the game
            GameSessionBehavior.Instance.IsGameRunning = false;
            //Wait one frame to pause the game
            yield return null;
            //Send the game state to everyone
             SendGameStateToEveryone(clearInput);
             //Wait one frame to resume the game
             yield return null;
             //Resume the game
             GameSessionBehavior.Instance.IsGameRunning = true;
        }

        /// <summary>
        /// Returns the session configuration and the full game state as two separate byte arrays,
        /// which every snapshot RPC carries together.
        /// </summary>
        private (byte[] sessionData, byte[] gameState) GetGameStateData()
        {
            var sessionStream = new MemoryStream();
            var sessionWriter = new BinaryWriter(sessionStream);
            GameSessionConfiguration.Write(sessionWriter, false, true, true);
            var sessionData = sessionStream.ToArray();

            var stateData = GameSessionBehavior.Instance.SerializeGameState(-1, true);
            
            return (sessionData, stateData);
        }
        
        private void SendGameState(PlayerRef player)
        {
            var (sessionData, stateData)  = GetGameStateData();
            RPC_LoadGameSession(player, sessionData, stateData, GameSessionBehavior.Instance.CurrentFrame);
        }

        /// <summary>
        /// The frame number is read before serializing so the snapshot and frame id match.
        /// lastSyncFrame moves to it so the host's checksum routine skips frames already covered by
        /// this snapshot.
        /// </summary>
        private void SendGameStateToEveryone(bool clearInput)
        {
            var frame = GameSessionBehavior.Instance.CurrentFrame;
            lastSyncFrame = frame;
                
            var (sessionData, stateData) = GetGameStateData();

            RPC_LoadGameSessionOnEveryone(sessionData, stateData, frame, clearInput);
            lastSyncFrame = frame;
        }

        /// <summary>
        /// Change callback for PauseFrame; Preserve keeps Unity's code stripping from removing it.
        /// Restarting the coroutine means only the latest change takes effect after its one-second
        /// delay.
        /// </summary>
        [Preserve]
        private static void OnPauseFrameChanged(Changed<GameNetworkBehaviour> changed)
        {
            var behaviour = changed.Behaviour;
            behaviour.StopCoroutineIfNotNull(ref behaviour.delayedPauseEffect);
            behaviour.delayedPauseEffect = behaviour.StartCoroutine(DelayedPauseFrameEffect(changed));
        }

        /// <summary>
        /// While someone is not ready, a peer whose own game is paused sees "Waiting for you!" and
        /// the others see "Waiting for players...". The current frame is also set back to
        /// PauseFrame. Once everyone is ready, the message is cleared with a short empty message.
        /// </summary>
        private static IEnumerator DelayedPauseFrameEffect(Changed<GameNetworkBehaviour> changed)
        {
            yield return new WaitForSeconds(1f);
            if(GameSessionBehavior.Instance == null)
                yield break;

            var behaviour = changed.Behaviour;
            if (!behaviour.AllPlayersReady)
            {
                var pauseDisplay = GameSessionBehavior.Instance.IsGamePaused ? "Waiting for you!" : "Waiting for players...";
                ErrorDisplayBehaviour.LogMessage(pauseDisplay, 60);
                GameSessionBehavior.Instance.SetCurrentFrame(behaviour.PauseFrame);
            }
            else
            {
                ErrorDisplayBehaviour.LogMessage("", 0.1f);
            }
            behaviour.delayedPauseEffect = null;
        }

        /// <summary>
        /// The RpcTarget parameter delivers this only to the joining player, and InvokeLocal =
        /// false keeps the host from reloading its own state.
        /// </summary>
        [Rpc(RpcSources.StateAuthority, RpcTargets.All, InvokeLocal = false, TickAligned = false)]
        private void RPC_LoadGameSession([RpcTarget] PlayerRef _, byte[] sessionData, byte[] gameStateData, int frameId)
        {
            StartCoroutine(DelayedLoadGameStateEnumerator(sessionData, gameStateData, frameId, false));
        }

        [Rpc(RpcSources.StateAuthority, RpcTargets.All, InvokeLocal = false, TickAligned = false)]
        private void RPC_LoadGameSessionOnEveryone(byte[] sessionData, byte[] gameStateData, int frameId, bool clearInput)
        {
            StartCoroutine(DelayedLoadGameStateEnumerator(sessionData, gameStateData, frameId, clearInput));
        }

        /// <summary>
        /// Waits for a session to exist, halts the simulation for a frame, then applies the
        /// configuration before the game state, using the same flags the writer used. It sets
        /// lastSyncFrame to the snapshot frame, then resumes and fades the screen in.
        /// </summary>
        private IEnumerator DelayedLoadGameStateEnumerator(byte[] sessionData, byte[] gameStateData, int frameId, bool clearInput)
        {
            yield return new WaitUntil(() => GameSessionBehavior.Instance != null);
            GameSessionBehavior.Instance.IsGameRunning = false;
            //Wait one frame to pause the game
            yield return null;
            //Load the game state session
            var sessionStream = new MemoryStream(sessionData);
            var sessionReader = new BinaryReader(sessionStream);
            GameSessionConfiguration.Read(sessionReader, false, true, true);
            //Load the game state
            GameSessionBehavior.Instance.DeserializeGameState(gameStateData, clearInput, frameId);
            lastSyncFrame = frameId;

            GameSessionBehavior.Instance.IsGameRunning = true;
            FadeCanvasLocator.Canvas.FadeIn();
        }

        /// <summary>
        /// The sender's game player id, taken from info.Source, decides which player the input
        /// belongs to.
        /// </summary>
        [Rpc(RpcSources.All, RpcTargets.All, InvokeLocal = false, TickAligned = false, HostMode = RpcHostMode.SourceIsHostPlayer)]
        private void RPC_OnPlayerInput(int frame, byte[] inputBytes, RpcInfo info = default)
        {
            var stream = new MemoryStream(inputBytes);
            var reader = new BinaryReader(stream);
            GameSessionBehavior.Instance.AddInput(NetplayBehaviour.GetGamePlayerId(info.Source), frame, new InputEvent(reader));
        }

        /// <summary>
        /// Clients compute their own frame minus the host's, which is negative when behind. They
        /// average it locally and echo the same value to the host one frame later, so both sides
        /// track the same sign.
        /// </summary>
        [Rpc(RpcSources.StateAuthority, RpcTargets.All, InvokeLocal = false, TickAligned = false, HostMode = RpcHostMode.SourceIsHostPlayer)]
        private void RPC_ReportGameFrame(int frame, RpcInfo info = default)
        {
            var delay = GameSessionBehavior.Instance.CurrentFrame - frame;
            ReportFramesDelay(delay);
            StartCoroutine(DelayedRPC_ReportGameDelayBackEnumerator(delay));
        }

        /// <summary>
        /// Runs on clients against their own stored state for that frame. On a mismatch, the
        /// simulation stays halted until the host's snapshot arrives and
        /// DelayedLoadGameStateEnumerator resumes it.
        /// </summary>
        [Rpc(RpcSources.StateAuthority, RpcTargets.All, InvokeLocal = false, TickAligned = false)]
        private void RPC_CheckIfGameIsSynched(int hash, int frameId)
        {
            var currentHash = GameSessionBehavior.Instance.GetStateBasicHash(frameId);
            if(currentHash != hash)
            {
                ErrorDisplayBehaviour.LogMessage("Resynching...", 10f);
                GameSessionBehavior.Instance.IsGameRunning = false;
                //Send an Rpc request to force sync
                StartCoroutine(DelayedRequestGameResyncEnumerator(false));
            }
        }

        private IEnumerator DelayedRPC_ReportGameDelayBackEnumerator(int delay)
        {
            yield return null;
            RPC_ReportGameDelayBack(delay);
        }

        [Rpc(RpcSources.All, RpcTargets.StateAuthority, InvokeLocal = false, TickAligned = false, HostMode = RpcHostMode.SourceIsHostPlayer)]
        public void RPC_ReportGameDelayBack(int delay, RpcInfo info = default)
        {
            ReportFramesDelay(delay);
        }

        [Rpc(RpcSources.All, RpcTargets.StateAuthority, InvokeLocal = false, TickAligned = false)]
        public void RPC_RequestGameResync(bool clearInput)
        {
            StartCoroutine(SendGameStateToEveryoneEnumerator(clearInput));
        }

        /// <summary>
        /// Runs on the host; a report that repeats the stored flag is ignored, so only real changes
        /// re-evaluate the pause state.
        /// </summary>
        [Rpc(RpcSources.All, RpcTargets.StateAuthority, HostMode = RpcHostMode.SourceIsHostPlayer)]
        public void RPC_OnPlayerReady(bool isReady, int currentFrame, RpcInfo info = default)
        {
            var playerId = NetplayBehaviour.GetGamePlayerId(info.Source);
            if (playersReady[playerId] == isReady)
                return;

            playersReady[playerId] = isReady;
            CheckAllPlayersReady(currentFrame);
        }
    }
}
