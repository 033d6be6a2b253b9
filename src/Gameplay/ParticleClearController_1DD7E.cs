namespace Sor2NewEra.Gameplay
{
    public partial class ParticleClearController_1DD7E : IEnemyMoveController
    {
        /// <summary>
        /// Instance entry point that defers to the static Update, which other controllers also call
        /// directly.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        private static readonly EnemyClearController clearController = new EnemyClearController();

        /// <summary>
        /// Particle's clear mode (8). Its spikes never outlive it. Called from outside this mode
        /// (on the last life with 16 health or less, when a player is close or it breaks a grab)
        /// it blows itself up: the kill is scored, it turns harmless and untouchable and an
        /// explosion is spawned where it stands. Then, as after a normal death, the common clear
        /// step blinks it out.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);
            if (subItem.objectMode != 8)
            {
                character.health = 0;
                character.lives = 0;
                CharacterController.UpdateVisualHealth(frameInfo, in character);
                EnemyDeathController.AddDeathScoreAndIncreaseKOCount(frameInfo, in character, controller);
                character.attackedCharacterId = -1;
                character.attackerCharacterId = -1;
                item.status1 = default;
                item.velocity = IntVector2Model.zero;
                subItem.objectMode = 8;
                item.modeSpecificTimer = 60;
                CharacterController.SpawnExplosion(frameInfo, ref item, item.position, 10, 3);
            }

            clearController.UpdateMove(frameInfo, ref enemy, controller);
        }
    }
}
