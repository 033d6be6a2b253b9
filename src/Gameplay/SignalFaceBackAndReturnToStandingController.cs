namespace Sor2NewEra.Gameplay
{

  public partial class SignalFaceBackAndReturnToStandingController : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public SignalFaceBackAndReturnToStandingController()
    {
    }

    /// <summary>
    /// After the throw is released the enemy stays in the throw pose until the animation ends,
    /// then turns round, ends the move and stands.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
      if (!subItem.IsAnimationOver())
      {
        return;
      }
      subItem.IsFacingRight = !subItem.IsFacingRight;
      enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
      SignalThrowController.ReturnToStanding(ref enemy);
    }
  }
}
