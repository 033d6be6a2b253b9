/*
 * Per-frame move updaters for enemies, players and items, each editing its model by reference
 * through the frame info.
 */
namespace Sor2NewEra.Gameplay
{
    public interface IEnemyMoveController
    {
        void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemyModel, EnemyController controller);
    }

    public interface IPlayerMoveController
    {
        void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel playerModel, PlayerController controller);
    }

    public interface IItemMoveController
    {
        /// <summary>
        /// Items get no controller, only the frame info and the model.
        /// </summary>
        void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item);
    }
}
