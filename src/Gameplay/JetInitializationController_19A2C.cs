
/*
 * Sets Jet up when he spawns and picks an entrance from the incoming mode value, which is then
 * reset to 0. Both enemy-specific values are zeroed, and he is placed at the 32 px hover height.
 * In the original pack, at difficulty 12 or more on level 1, he enters boss mode and a mode of 0
 * becomes 2. Mode 1 flies him in from the left, mode 2 raises him from below the floor, and 0
 * leaves him as he is. Any other value makes him stand and runs the standing controller at once.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetInitializationController_19A2C : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			enemy.enemySpecific_C0 = 0;
			enemy.enemySpecific_C4 = 0;
			itemModel.velocity3.y = -2097152;
			// The requested entrance is kept before mode is cleared, because the switch below
			// needs it.
			int mode = enemy.mode;
			enemy.mode = 0;
			if (editableGameState.pack == ContentPacks.OriginalPackHash)
			{
				if (editableGameState.difficulty >= 12)
				{
					if (editableGameState.levelId == 1)
					{
						if (mode == 0)
						{
							mode = 2;
						}
						FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);
					}
				}
			}
			int objectIndex = subItemModel.objectIndex;
			switch (mode)
			{
			case 0:
				break;
			case 1:
				// In mode 1 the z order is set only with improvements; mode 2 always sets it.
				if (GameSessionConfiguration.data.hasImprovements)
				{
					subItemModel.customZOrder = -51052544;
				}
				FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
				FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);
				FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
				subItemModel.objectMode = ObjectMode.i54_InitializationMode1;
				subItemModel.SetAnimation(AnimationId.i52_JetMode1);
				// His screen x, (position.x >> 16) + camera x, starts at -64 px, and he moves
				// right at 6 px per frame. For example, camera x 100 gives a position.x of -164
				// px.
				itemModel.position.x = -editableGameState.cameraPosition.x << 16;
				itemModel.position.x -= 4194304;
				itemModel.velocity.x = 393216;
				subItemModel.IsFacingRight = true;
				// In 16.16, y is 192 px and the height is -104 px.
				itemModel.position.y = 12582912;
				itemModel.velocity3.y = -6815744;
				frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE27", AudioEffect.Channel.prioritary, false), 0);
				frameInfo.Schedule(() => new StopMusicEffect(1f), 0);
				break;
			case 2:
				subItemModel.customZOrder = -51052544;
				FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
				FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
				subItemModel.objectMode = ObjectMode.i52_InitializationMode0;
				subItemModel.paletteLine = 1;
				subItemModel.SetAnimation(AnimationId.i28_BackSlammedByMax);
				// This is the screen x of his spawn point. If it is left of the screen, he is
				// moved right by 112 px. His facing uses the value from before that shift and is
				// right while below HalfScreenExtraWidth.
				int num = (itemModel.position.x >> 16) + editableGameState.cameraPosition.x;
				if (num < 0)
				{
					itemModel.position.x += 7340032;
				}
				subItemModel.IsFacingRight = (num < GameModel.HalfScreenExtraWidth);
				// y is 168 px. His height starts 144 px below the floor and climbs at 3 px per
				// frame.
				itemModel.position = new IntVector2Model(itemModel.position.x, 11010048);
				itemModel.velocity3.y = 9437184;
				itemModel.velocity.y = -196608;
				// Runs the first climbing frame now, so he moves on the spawn frame.
				JetController_1A8CC.Update(frameInfo, ref enemy, controller);
				frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE27", AudioEffect.Channel.prioritary, false), 0);
				break;
			default:
				FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
				subItemModel.objectMode = ObjectMode.i2_GoingTowardsTarget;
				subItemModel.SetAnimation(AnimationId.i0_Standing);
				// Standing starts in the same frame instead of waiting for the next update.
				JetStandingController_19CE8.Instance.UpdateMove(frameInfo, ref enemy, controller);
				break;
			}
		}
	}
}
