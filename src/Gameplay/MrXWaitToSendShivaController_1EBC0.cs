/*
 * Drives Mr. X while he waits for the last enemies of a scene. Each frame CheckLaught_1ECF8 runs
 * first; if it made him laugh, nothing else happens that frame. Otherwise he idles in animation
 * 82. Once both enemy loadcue lists are fully spawned, scene 5 ends the scene and scene 4 requests
 * a scene update when its delay timer is zero.
 */
namespace Sor2NewEra.Gameplay
{
	public class MrXWaitToSendShivaController_1EBC0 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			Update(frameInfo, ref enemy, controller);
		}

		public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			GameController ctrl = frameInfo.Controller;
			ref GameModel game = ref frameInfo.EditableGameState;

			ref SubItemModel enemySub = ref enemy.characterModel.itemModel.subItemModel;

			// Set before the laugh check so the flag also holds on laughing frames, which return
			// before the final set.
			if (GameSessionConfiguration.data.hasImprovements)
			{
				FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
			}

			if (CheckLaught_1ECF8(frameInfo, ref enemy, controller))
			{
				return;
			}
			enemySub.SetAnimation(82);

			SceneData scene = ContentPacks.GetScene(in game);

			CharacterLoadcueData[] enemyLoadcues1 = scene.Loadcues.enemies1;
			CharacterLoadcueData[] enemyLoadcues2 = scene.Loadcues.enemies2;

			// Both spawn indices at their list lengths means every loadcued enemy of the scene has
			// been spawned.
			if (game.spawnEnemyIndex1 == enemyLoadcues1.Length && game.spawnEnemyIndex2 == enemyLoadcues2.Length)
			{
				if (game.sceneId == 5)
				{
					// Difficulty 12 compares against 9000 and difficulty 14 against 9500. For
					// example, a timeLimit of 9200 triggers on 14 but not on 12.
					var memoryDamageTimeReferenceForMrXAppearance = 9000;

					if (	ctrl.GetNumberOfActiveEnemies(in game) == 2
						||	(game.difficulty == 12 && game.timeLimit < memoryDamageTimeReferenceForMrXAppearance)
						||	(game.difficulty == 14 && game.timeLimit < memoryDamageTimeReferenceForMrXAppearance + 500))
					{
						enemySub.objectMode = 26;
						enemySub.SetAnimation(84);

						// Copied into locals because lambdas cannot capture the ref locals.
						var enemyId = enemySub.objectIndex;
						frameInfo.Schedule(() => new StopMusicEffect(1), delay: 0);
						frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "50", AudioEffect.Channel.voice), delay: 0);

						var initTimer = game.globalTimer;
						frameInfo.Schedule(() => new SceneEndEffect(initTimer), delay: 0);
					}
				}
				else if (game.sceneId == 4 && game.delayEnemyTimer == 0)
				{
					game.requestedSceneUpdate = true;
				}
			}

			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
		}

		/// <summary>
		/// Returns true and plays the laugh when no player counts as active. A player counts as
		/// active when IsActive and its object mode is neither 50 nor 51.
		/// </summary>
		public static bool CheckLaught_1ECF8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			GameController ctrl = frameInfo.Controller;
			ref GameModel game = ref frameInfo.EditableGameState;

			ref SubItemModel enemySub = ref enemy.characterModel.itemModel.subItemModel;

			bool areTherePlayersKindOfActive = false;

			bool Predicate(ref GameModel game, ref PlayerModel player)
			{
				// Masking with ~1 clears the low bit, so modes 50 and 51 are treated alike.
				areTherePlayersKindOfActive |= player.IsActive && (player.characterModel.itemModel.subItemModel.objectMode & (~1)) != 50;
				// Returns false once an active player has been found.
				return !areTherePlayersKindOfActive;
			}
			game.players.Iterate(ref game, Predicate);

			if (areTherePlayersKindOfActive)
				return false;

			// Accepts animation 86 or 87, so the laugh is not restarted every frame.
			if ((enemySub.currentAnimationId & (~1)) != 86)
			{
				enemySub.SetAnimation(86);
			}

			if (enemySub.currentAnimationFrameProgress == 0)
			{
				var enemyId = enemySub.objectIndex;
				frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "48", AudioEffect.Channel.voice));
			}

			return true;
		}
	}
}
