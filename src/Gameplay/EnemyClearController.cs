/*
 * Removes a dead enemy over several frames. On its first frame it zeroes health and may schedule a
 * death voice, then counts modeSpecificTimer down while a non-boss blinks. At zero, a non-boss is
 * cleared with its death effect scheduled. A boss stays visible until no enemy is alive, then
 * requests a scene update.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyClearController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            character.health = 0;

            var preserveTheEnemyAfterDeath = ((EnemyStatus)enemy.enemyStatus).HasFlag(EnemyStatus.b1_IgnoreDeaths);
            // The flag is read before it is set, so the death voice is scheduled at most once. On
            // later frames the flag is already set.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b1_IgnoreDeaths, true);

            var isBoss = ((EnemyStatus)enemy.enemyStatus).HasFlag(EnemyStatus.b2_IsBossMode);
            var enemyId = subItem.objectIndex;

            if (!(preserveTheEnemyAfterDeath | isBoss))
            {
                string deathSound;
                if (subItem.CodeId == 8)
                {
                    deathSound = "23";
                }
                else
                {
                    deathSound = "11";

                    // For non-CodeId-8 enemies, an even ScrambleNumber gives voice "10"; otherwise
                    // the voice stays "11".
                    if (
                        (isBoss)
                        || ((game.ScrambleNumber() & 1) == 0)
                    )
                    {
                        deathSound = "10";
                    }
                }

                frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, deathSound, AudioEffect.Channel.voice, false), 0);

                if (isBoss)
                {
                    controller.TriggerSlowMotion(frameInfo, 340);
                }
            }

            item.modeSpecificTimer -= 1;
            if (item.modeSpecificTimer > 0)
            {
                if (!isBoss)
                {
                    // Bit 1 of the timer hides the sprite two frames out of four. For example, 6
                    // and 3 hide it, while 5 and 4 show it.
                    subItem.ignoreRendering = FlagUtilities.HasFlag(item.modeSpecificTimer, 2);
                }

                return;
            }

            if (!isBoss)
            {
                subItem.objectMode = 0;

                frameInfo.Schedule(() => new OnEnemyDeathEffect(enemyId), 0);

                return;
            }

            // For a boss, the timer goes back up after the decrement. A timer of 1 drops to 0 and
            // returns to 1, so the boss stays in this branch each frame until the alive count is
            // zero.
            item.modeSpecificTimer += 1;
            subItem.ignoreRendering = false;

            if (frameInfo.Controller.GetNumberOfAliveEnemies(ref game) == 0)
            {
                game.requestedSceneUpdate = true;
                subItem.objectMode = 0;
                item.modeSpecificTimer = 0;
            }
        }
    }
}
