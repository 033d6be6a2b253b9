namespace Sor2NewEra.Gameplay
{
  using Items;

  public partial class ShivaStopDashController_204D0 : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public ShivaStopDashController_204D0()
    {
    }
  }
}
