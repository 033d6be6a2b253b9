namespace Sor2NewEra.Gameplay
{
  using Items;

  public partial class SignalFaceBackAndReturnToStandingController : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public SignalFaceBackAndReturnToStandingController()
    {
    }
  }
}
