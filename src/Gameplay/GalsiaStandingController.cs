/*
 * Runs a standing enemy's behaviour each update as a small state machine keyed by enemy.mode,
 * which indexes enemyActions. UpdateMove first handles an armed CodeId 4 enemy, hits and grabs,
 * and the case where no player passes the distance check. It then faces the target, re-picks the
 * mode through SetEnemyMode_5 within 24, and calls the action for the mode. Movement modes count
 * modeTimer down; once it drops below 0 they go through CheckPickUpWeapon to CheckArea, which
 * picks the next mode or an attack. Attack chains step through modes 8, 9 and 10 (CodeId 4 skips
 * 10) and end in mode 7, which re-plans at once.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class GalsiaStandingController : IEnemyMoveController
    {
        /// <summary>
        /// Entry i handles enemy.mode i, so the order of the entries is the mode numbering: 11
        /// actions for modes 0 to 10.
        /// </summary>
        readonly EnemyController.EnemyActionMode[] enemyActions;

        public GalsiaStandingController()
        {
            enemyActions = new EnemyController.EnemyActionMode[]
            {
                StayIdle_0, TakeRandomDirection_1, ChasePlayer_2, KeepSafeDistance_3,
                CircleAround_4, Retreat_5, Approach_6, SetEnemyMode5AndRepeat_7,
                PerformTimedAttack_8, PerformInstantAttack_9, PerformUppercut_A
            };
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // Vulnerability is restored and the height set to 0 on every standing update.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            item.velocity3.y = 0;
            EnemyController.CheckDistanceData _d = default;
            // A CodeId 4 enemy holding a weapon leaves standing for the knife state, object mode
            // 34, and runs its first update now. Otherwise, a true result from CheckHitsAndGrabs
            // ends the update with nothing else done.
            if (subItem.CodeId == 4 && item.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
            {
                subItem.objectMode = 34;
                KnifeGalsiaController.GalsiaWeapon(frameInfo, ref enemy, controller);
            }
            else if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
            }
            else if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref _d, true))
            {
                // Reached when the distance check with its last argument true fails;
                // OnAllPlayersInactive checks again with false.
                OnAllPlayersInactive(frameInfo, ref enemy, controller);
            }
            else
            {
                controller.UpdateOrientation(ref game, ref enemy, _d.isTargetToTheRight_d1_0);
                // Within a Manhattan distance of 24 the mode is re-picked by SetEnemyMode_5, and
                // the distance data is measured again with false before dispatch.
                if (_d.manhattanDistance_d0 < 24)
                {
                    controller.SetEnemyMode_5(ref game, ref enemy);
                    controller.CheckDistanceToPlayers(ref game, ref enemy, ref _d, false);
                }
                // An out-of-range mode is logged and no action runs this update.
                if (enemy.mode < 0 || enemy.mode >= enemyActions.Length)
                {
                    Debug.LogError("Invalid Galsia/Donovan enemy mode " + enemy.mode);
                }
                else
                {
                    enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref _d);
                }
            }
        }

        private void OnAllPlayersInactive(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData data = default;
            // If this second check, with false, finds a player, the enemy faces it and gets a
            // timer of 2. It then walks at speed 12 in the direction CheckDirectionToReachDistance
            // gives for a distance of 96 (6 · 16), or idles when there is none.
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
                enemy.modeTimer = 2;
                if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, 6 * 16, out var value)
                    || value == Direction.Invalid)
                {
                    StayIdle_0(frameInfo, ref enemy, controller, ref data);
                }
                else
                {
                    enemy.movingDinrection = (int)value;
                    enemy.movementSpeed = 12;
                    UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller);
                }
            }
            else if (enemy.modeTimer != 1 && enemy.mode == 0)
            {
                // With no player at all, modes 0 and 1 keep idling or walking while modeTimer
                // isn't 1. At 1, or in any other mode, SetInactivityEnemyMode_0_Or_1 picks again.
                StayIdle_0(frameInfo, ref enemy, controller, ref data);
            }
            else if (enemy.modeTimer != 1 && enemy.mode == 1)
            {
                UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller);
            }
            else
            {
                controller.SetInactivityEnemyMode_0_Or_1(ref game, ref enemy);
            }
        }

        private void UpdateMovementWithWalkAnimation(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            // Moves by inertia, then counts the mode timer down the same way idling does.
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 2);
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void SubtractTimerAndCheckArea(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            // The decrement comes first, so a timer of 2 calls through on the third update (1, 0,
            // then -1).
            if (--enemy.modeTimer < 0)
            {
                // CheckPickUpWeapon falls back to CheckArea whenever it doesn't take a weapon, so
                // each expiry either picks up or re-plans.
                CheckPickUpWeapon(frameInfo, ref enemy, controller);
            }
        }

        private void CheckArea(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            EnemyController.CheckDistanceData _d = default;
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref _d, true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
            }
            else
            {
                // Manhattan distance decides the band: over 200 calls SetEnemyMode_6, 185 to 200
                // calls SetEnemyMode_4, and 184 or less looks for an attack; for example, 190 goes
                // to SetEnemyMode_4.
                if (_d.manhattanDistance_d0 > 200)
                {
                    controller.SetEnemyMode_6(ref game, ref enemy);
                }
                else if (_d.manhattanDistance_d0 > 184)
                {
                    controller.SetEnemyMode_4(ref game, ref enemy);
                }
                else
                {
                    bool isTargetVulnerable = false;
                    game.ActOnCharacter(enemy.homingTargetId, delegate (ref GameModel game, ref CharacterModel character)
                    {
                        isTargetVulnerable = character.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                    });
                    // An attack needs a vulnerable target within 7 vertically. An armed enemy
                    // strikes from up to 72 (9 · 8) horizontally, and any enemy punches from up to
                    // 44; the weapon test comes first, so an armed enemy at 40 swings the weapon.
                    if (isTargetVulnerable && _d.distance_d2_d3.y <= 7)
                    {
                        if (item.status4.HasFlag(ObjectStatus4.b0_HasWeapon) && _d.distance_d2_d3.x <= 9 * 8)
                        {
                            InitWeaponAttack(frameInfo, ref enemy);
                            return;
                        }
                        if (_d.distance_d2_d3.x <= 44)
                        {
                            PreparePunchAttack(frameInfo, ref enemy);
                            return;
                        }
                    }
                    // Out of strike range, or with a target that isn't vulnerable, a random mode
                    // is chosen.
                    controller.SetRandomEnemyMode(ref game, ref enemy);
                }
            }
        }

        private void StayIdle_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Idling sets the standing animation on each update and counts the timer like the
            // movement modes.
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void TakeRandomDirection_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, delegate (ref GameModel _g, ref ItemModel targettedItem)
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            // This is the same strike window as CheckArea; when it holds, the enemy re-plans now
            // instead of walking, so CheckArea can start the attack. Modes 2, 3 and 4 set
            // movingDinrection before coming here, while mode 1 keeps its current direction.
            if (isTargetVulnerable
                && data.distance_d2_d3.y <= 7
                && (data.distance_d2_d3.x <= 44
                    || (item.status4.HasFlag(ObjectStatus4.b0_HasWeapon) && data.distance_d2_d3.x <= 9 * 8)))
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
            else
            {
                controller.UpdateEnemyMoveInertia(ref game, ref enemy, 2);
                SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
            }
        }

        private void ChasePlayer_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out var value)
                || value == Direction.Invalid)
            {
                StayIdle_0(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                enemy.movingDinrection = (int)value;
                TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
            }
        }

        private void CircleAround_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // data.manhattanDistance_d0 is overwritten with enemy.distance before data goes to
            // GetCirclingDirection; since data is passed by ref, the caller's copy changes too.
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // XOR 4 moves the direction index four steps within 0–7 (2 → 6, 5 → 1). Retreat_5 and
            // Approach_6 move without TakeRandomDirection_1's strike-window check.
            enemy.movingDinrection = (int)direction ^ 4;
            UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller);
        }

        private void Approach_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // enemy.distance is added as a step offset and wrapped to 0–7: a target direction of 6
            // with distance 3 gives 9 & 7 = 1.
            enemy.movingDinrection = ((int)direction + enemy.distance) & 7;
            UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller);
        }

        private void SetEnemyMode5AndRepeat_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            // Mode 7 re-picks a mode and runs its action in the same update with freshly measured
            // distance data.
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            if (enemy.mode < 0 || enemy.mode >= enemyActions.Length)
            {
                Debug.LogError("Invalid Galsia/Donovan enemy mode " + enemy.mode);
            }
            else
            {
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
            }
        }

        private void PerformTimedAttack_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // Outside the punch window (over 7 vertically or 44 horizontally) the enemy re-plans
            // instead of attacking.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 44)
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
            else if (--enemy.modeTimer < 0)
            {
                // When the wait runs below 0 the enemy punches and moves on to mode 9 with a fresh
                // random wait.
                enemy.mode++;
                RandomizeEnemyTimerForAttack(ref game, ref enemy);
                subItemModel.objectMode = 24;
                subItemModel.SetAnimation(AnimationId.i3A_NormalPunch);
                int enemyId = subItemModel.objectIndex;
                frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
            }
        }

        private void RandomizeEnemyTimerForAttack(ref GameModel game, ref EnemyModel enemy)
        {
            // The wait is MinTimerMode_6_FC plus GetRandomValue_1 of RandomTimerMode_6_FD.
            enemy.modeTimer = enemy.MinTimerMode_6_FC + game.GetRandomValue_1(enemy.RandomTimerMode_6_FD);
        }

        private void PerformInstantAttack_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 44)
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
            else
            {
                // Until the timer runs below 0, mode 9 only waits.
                if (--enemy.modeTimer >= 0)
                {
                    return;
                }
                subItemModel.objectMode = 24;
                subItemModel.SetAnimation(AnimationId.i3A_NormalPunch);
                int enemyId = subItemModel.objectIndex;
                frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
                // A CodeId 4 enemy stops after this second punch and re-plans through mode 7; any
                // other enemy goes on to mode 10, the uppercut, with a fresh wait.
                if (subItemModel.CodeId == 4)
                {
                    enemy.mode = 7;
                    enemy.modeTimer = 0;
                }
                else
                {
                    enemy.mode++;
                    RandomizeEnemyTimerForAttack(ref game, ref enemy);
                }
            }
        }

        private void InitWeaponAttack(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // The weapon swing sets mode 7 with timer 0, so the next standing update re-plans.
            enemy.mode = 7;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 30;
            subItemModel.SetAnimation(AnimationId.i3E_ComboEndA);
            int enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE3", AudioEffect.Channel.sfx, false), 0);
        }

        private void PreparePunchAttack(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            // An enemy other than CodeId 4, with enemyAgressiveness of 5 or more and a target
            // whose velocity3.y isn't 0, goes straight to uppercut mode 10. It gets half the
            // random wait (21 becomes 10); otherwise mode 8 starts the punch chain.
            if (enemy.characterModel.itemModel.subItemModel.CodeId != 4 && enemy.enemyAgressiveness >= 5)
            {
                bool isTargetInTheAir = false;
                game.ActOnItem(enemy.homingTargetId, delegate (ref GameModel _, ref ItemModel targettedItem)
                {
                    isTargetInTheAir = targettedItem.velocity3.y != 0;
                });
                if (isTargetInTheAir)
                {
                    enemy.mode = 10;
                    RandomizeEnemyTimerForAttack(ref game, ref enemy);
                    enemy.modeTimer >>= 1;
                    return;
                }
            }
            enemy.mode = 8;
            RandomizeEnemyTimerForAttack(ref game, ref enemy);
        }

        private void CheckPickUpWeapon(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref enemy.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // Pick-up is only tried by an unarmed enemy at difficulty 12 or above. At exactly 12
            // it is tried only when globalTimer is a multiple of 10: 30 tries, 31 doesn't.
            if (game.difficulty < 12
                || itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon)
                || (game.difficulty == 12 && (game.globalTimer % 10) != 0))
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
            else
            {
                int groudWeaponToAvoid = controller.GetGroundWeaponToPickUp_F736(ref game, ref characterModel);
                // A negative result means there is no ground weapon to take.
                if (groudWeaponToAvoid < 0)
                {
                    CheckArea(frameInfo, ref enemy, controller);
                }
                else
                {
                    int itemCodeId = -1;
                    game.ActOnSubItem(groudWeaponToAvoid, delegate (ref GameModel game, ref SubItemModel subItem)
                    {
                        itemCodeId = subItem.CodeId;
                    });
                    // These are the same pairs GalsiaPickUpWeaponController checks: CodeId 5 only
                    // takes item code 31, and CodeId 4 only takes item code 30.
                    if (!((subItemModel.CodeId == 5 && itemCodeId == 31)
                        || (subItemModel.CodeId == 4 && itemCodeId == 30)))
                    {
                        CheckArea(frameInfo, ref enemy, controller);
                    }
                    else
                    {
                        controller.PickUpWeapon_F7AC(frameInfo, ref characterModel, groudWeaponToAvoid);
                        // After the pick-up, mode and timer restart at 0 in object mode 46; a
                        // CodeId 4 enemy also stops, zeroes distance and gets a timer of 40.
                        enemy.mode = 0;
                        enemy.modeTimer = 0;
                        subItemModel.objectMode = 46;
                        subItemModel.SetAnimation(AnimationId.i44_GalsiaSitting);
                        if (subItemModel.CodeId == 4)
                        {
                            itemModel.velocity = IntVector2Model.zero;
                            enemy.modeTimer = 40;
                            enemy.distance = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mode 10: the uppercut for a target in the air, after its halved delay. Out of punch
        /// range the enemy re-plans; after the uppercut it drops to mode 7, which retreats.
        /// </summary>
        private void PerformUppercut_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 44)
            {
                CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            // The swing waits until modeTimer runs below 0.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            enemy.mode = 7;
            enemy.modeTimer = 0;
            // Object mode 26 with SE51 marks the uppercut, while the punches use object mode 24
            // with SE50.
            subItemModel.objectMode = 26;
            subItemModel.SetAnimation(AnimationId.i40_ComboEndB);
            int enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm, false), 0);
        }
    }
}
