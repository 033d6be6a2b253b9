namespace Sor2NewEra.Gameplay
{

  public partial class ShivaStopDashController_204D0 : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public ShivaStopDashController_204D0()
    {
    }

    /// <summary>
    /// Slides out of the dash, braking by 0.5 px per frame, and stands once stopped and the
    /// stopping animation is over.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
        return;

      if (Brake_204D6(ref enemy) && enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
        ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
    }

    /// <summary>
    /// Moves by the remaining dash speed (mirrored when facing left) and adds the braking that the
    /// dash left in lastAttackedCharacterId; returns true once the speed is used up.
    /// </summary>
    public static bool Brake_204D6(ref EnemyModel enemy)
    {
      ref ItemModel item = ref enemy.characterModel.itemModel;
      if (item.velocity.x <= 0)
      {
        item.velocity.x = 0;
        return true;
      }

      item.velocity2.x = item.subItemModel.IsFacingRight ? item.velocity.x : -item.velocity.x;
      item.velocity.x += enemy.characterModel.lastAttackedCharacterId;
      return false;
    }
  }
}
