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
  }
}
