namespace Sor2NewEra.Gameplay
{

  public partial class ShivaStandUpController_1FF0C : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public ShivaStandUpController_1FF0C()
    {
    }

    /// <summary>
    /// After landing on his feet from a throw Shiva holds the landing pose for the 20 frames set
    /// by the knocked-out controller, then stands.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
        return;

      if (--enemy.modeTimer > 0)
        return;

      ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
    }
  }
}
