/*
 * Holds one continue-screen state for a player and hands it to HUD listeners through a static
 * event on play. Cancelling raises a separate event with no arguments.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class HudContinueEffect : AViewEffect
	{
		public enum ContinueState {
			SelectionComplete,
			SelectContinue,
			SelectGameOver,
			SelectPlayer,
			GameOver
		}
		
		public static event Action<ContinueState, int, int, int, int> OnPlayEvent;
		public static event Action OnCancelEvent;
		
		public int           playerNumber;
		public int           selectedCharacterId;
		public int           continuesLeft;
		public ContinueState state;
		
		protected override int FramesToBeReused => 0;

		/// <summary>
		/// selectedCharacterId and continuesLeft default to -1 when the caller leaves them out, and
		/// those -1 values take part in Equals like any other value.
		/// </summary>
		public HudContinueEffect(ContinueState state, int playerNumber, int selectedCharacterId = -1, int continuesLeft = -1) : base(-1)
		{
			this.state               = state;
			this.playerNumber        = playerNumber;
			this.selectedCharacterId = selectedCharacterId;
			this.continuesLeft       = continuesLeft;
		}
		
		protected override bool Equals(AViewEffect y) {
			if(!(y is HudContinueEffect)) {
				return false;
			}

			HudContinueEffect a = y as HudContinueEffect;
			return state == a.state && playerNumber == a.playerNumber && selectedCharacterId == a.selectedCharacterId && continuesLeft == a.continuesLeft;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		/// <summary>
		/// When hasNinpoKageBunshin is set, updates for any playerNumber above 0 are dropped, so
		/// only player 0 reaches listeners. The arguments go out in this order: state, player,
		/// character, continues, skipFrames.
		/// </summary>
		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			if(GameSessionConfiguration.data.hasNinpoKageBunshin && playerNumber > 0) {
				return;
			}
			OnPlayEvent?.Invoke(state, playerNumber, selectedCharacterId, continuesLeft, skipFrames);
		}
	}
}
