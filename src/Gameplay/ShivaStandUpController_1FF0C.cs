namespace Sor2NewEra.Gameplay
{
  using Items;

  public partial class ShivaStandUpController_1FF0C : IEnemyMoveController
  {
    /// <summary>
    /// Its behaviour comes from the other part of this partial class.
    /// </summary>
    public ShivaStandUpController_1FF0C()
    {
    }
  }
}
