namespace Sor2NewEra.Gameplay
{
  public partial class ShivaWaitToEnterController_1FDFC : IEnemyMoveController
  {
    /// <summary>
    /// Update comes from the other part of this partial class.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      Update(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// Shiva waits beside Mr X, walls ignored so his entrance pose stays where the
    /// initialization put it, until Mr X's send step sets his mode to 1. He then leaps at the
    /// nearest player (mode 58): 1.5 px per frame across and 4 px up.
    /// </summary>
    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref ItemModel item = ref enemy.characterModel.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      if (enemy.mode == 0)
      {
        enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
        return;
      }

      enemy.mode = 0;
      enemy.modeTimer = 0;
      EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
      controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
      subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
      item.velocity.x = subItem.IsFacingRight ? 0x18000 : -0x18000;
      item.velocity.y = -(4 << 16);
      item.velocity3.y = 0;
      subItem.objectMode = 58;

      int enemyId = subItem.objectIndex;
      frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "29", AudioEffect.Channel.voice, false), 0);
    }
  }
}
