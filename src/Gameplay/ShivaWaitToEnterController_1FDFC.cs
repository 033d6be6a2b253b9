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
  }
}
