namespace Sor2NewEra.Gameplay
{
  public partial class SignalJumpingInController : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public SignalJumpingInController()
    {
    }

    /// <summary>
    /// The jump-in arc started by the activation (height in velocity3.y, upward speed in
    /// velocity.y); the enemy stands, hittable, once it lands.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      if (GalsiaFallFromSkyController.Fall(frameInfo, ref enemy))
      {
        SignalThrowController.ReturnToStanding(ref enemy);
      }
    }
  }
}
