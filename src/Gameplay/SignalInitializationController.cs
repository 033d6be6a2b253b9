/*
 * Runs once when Signal is set up. It reads the starting value in enemy.mode, resets the mode to 0
 * and picks one of four setups. Values other than 1, 2 or 3, including negative ones, get the
 * plain standing setup. The waiting setups also run their activation check straight away, so
 * Signal can activate on this same frame.
 */
namespace Sor2NewEra.Gameplay
{

  /// <summary>
  /// Signal's UpdateMove_0014 for ModeId_0 (Initialization).
  /// The enemy's starting mode (0-3) decides which behaviour Signal begins with; the mode is then reset to 0.
  /// </summary>
  public class SignalInitializationController : IEnemyMoveController
  {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      int signalModeType = enemy.mode;
      // The value is read before the reset. The activation checks below set the mode to 0 again
      // when they activate, so they must not see the setup value.
      enemy.mode = 0;

      switch (signalModeType)
      {
        case 1:
          SetWaitingAtDistanceMode(frameInfo, ref enemy, controller);
          break;
        case 2:
          SetWaitingToJumpInMode(frameInfo, ref enemy, controller);
          break;
        case 3:
          SetPlayingArcadeMode(frameInfo, ref enemy, controller);
          break;
        case 0:
        default:
          SetNormal(frameInfo, ref enemy, controller);
          break;
      }
    }

    private void SetNormal(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;
      enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
      item.objectMode = 2;
      item.SetAnimation(AnimationId.i0_Standing);
    }

    private void SetPlayingArcadeMode(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;
      // Arcade waits facing right, while SetWaitingAtDistanceMode uses the default facing of
      // false. Both run the distance activation check immediately.
      enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
      item.objectMode = 38;
      item.SetAnimation(AnimationId.i2_Walk);
      SignalDistanceActivationController.CheckDistanceActivation(frameInfo, ref enemy, controller, true);
    }

    private void SetWaitingToJumpInMode(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref ItemModel item = ref enemy.characterModel.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;
      // Unlike the other branches, this one leaves b0_IsExecutingAnEnemyMove set. CheckJumpIn
      // clears it only when Signal actually jumps in, and until then it hides him from rendering.
      item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
      enemy.mode = 0;
      subItem.objectMode = 22;
      subItem.SetAnimation(AnimationId.i6_Falling);
      SignalJumpInActivationController.CheckJumpIn(frameInfo, ref enemy, controller);
    }

    private void SetWaitingAtDistanceMode(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;
      enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
      item.objectMode = 36;
      item.SetAnimation(AnimationId.i0_Standing);
      SignalDistanceActivationController.CheckDistanceActivation(frameInfo, ref enemy, controller);
    }
  }
}
