/*
 * Pauses the session and shows the stage clear screen. It then moves on to the next stage's start
 * screen, or loads the EndGame scene after the pack's last level. IsGameRunning goes back to true
 * only when the next stage's start screen reports it has finished.
 */
using System;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Gameplay
{
	public class StageClearEffect : AViewEffect
	{
		private int pack;
		private int stageId;
		private int stageScore;
		private int timeScore;
		private int difficultyScore;
		private int[] playersPreviousScore;
		private int[] playersPreviousLives;
		
		protected override int FramesToBeReused => 180;

		public StageClearEffect(int pack, int stageId, int stageScore, int timeScore, int difficultyScore, int[] playersPreviousScore, int[] playersPreviousLives) : base(-1)
		{
			this.pack             = pack;
			this.stageId          = stageId;
			this.stageScore       = stageScore;
			this.timeScore        = timeScore;
			this.difficultyScore  = difficultyScore;
			this.playersPreviousScore = playersPreviousScore;
			this.playersPreviousLives = playersPreviousLives;
		}
		
		/// <summary>
		/// The previous score and lives arrays are left out of the match, so effects that differ
		/// only in those arrays count as equal.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			return y is StageClearEffect && pack == (y as StageClearEffect).pack &&
				   stageId == (y as StageClearEffect).stageId &&
				   stageScore == (y as StageClearEffect).stageScore &&
				   timeScore == (y as StageClearEffect).timeScore &&
				   difficultyScore == (y as StageClearEffect).difficultyScore;
		}

		/// <summary>
		/// Cancelling only writes a log line; it does not resume the game.
		/// </summary>
		protected override void OnCancel(GameObject root) {
			Debug.Log("Canceled Stage Clear effect");
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			GameSessionBehavior.Instance.IsGameRunning = false;
			Action showNext;
			// For a pack with 5 levels, stageId 3 leads to stage 4's start screen, while stageId 4
			// leads to the end game.
			if(stageId < ContentPacks.Get(pack).Levels.Length - 1) {
				showNext = () => ShowStageStartAfterClear(pack, stageId + 1);
			}
			else {
				showNext = ShowEndGame;
			}

			BetweenStagesBehavior.Instance.ShowStageClear(stageId, stageScore, timeScore, difficultyScore, showNext, playersPreviousScore, playersPreviousLives);
		}

		private void ShowStageStartAfterClear(int pack, int levelId) {
			BetweenStagesBehavior.Instance.ShowStageStart(pack, levelId, 0, OnStageClearFinished);
		}

		private void ShowEndGame() {
			SceneManager.LoadScene("EndGame");
			ErrorDisplayBehaviour.LogMessage("", 0.1f);
		}
		
		private void OnStageClearFinished() {
			GameSessionBehavior.Instance.IsGameRunning = true;
		}
	}
}
