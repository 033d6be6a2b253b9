namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller for the fighter's uppercut.
    /// </summary>
    public class ZamzaUppercutController_1823E : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The uppercut hits while its animation plays, then he stands again, as the counter kick does.
            ZamzaJumpKickController_1804A.Update(frameInfo, ref enemy, controller);
        }
    }
}
